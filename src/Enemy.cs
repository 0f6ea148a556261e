/*
 * Battle opponent that, on its turn, picks an action at random from PossibleActions and runs it.
 * Each action may change HP through Entity and shows a message through BattleManager. It calls
 * done from that message's completion callback, so the caller resumes only after the text is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(SpriteRenderer))]
public class Enemy : Entity
{
    public enum EnemyAction
    {
        Attack,
        Heal,
        Nothing,
        
    }

    public List<EnemyAction> PossibleActions;

    int GetAttack()
    {
        return Stat.ATK;
    }

    /// <summary>
    /// The done callback is passed into the chosen action, which calls it once after its message.
    /// </summary>
    public void TakeAction(Player player, UnityAction done)
    {
        DecideAction(player, done);
    }

    void DecideAction(Player player, UnityAction done)
    {
        // Random.Range with int bounds excludes the max, so each entry is equally likely;
        // duplicates raise an action's odds, and an empty list makes the index throw.
        var action = PossibleActions[UnityEngine.Random.Range(0, PossibleActions.Count)];

        switch (action)
        {
            case EnemyAction.Attack: Attack(player, done); break;
            case EnemyAction.Heal: Heal(done); break;
            case EnemyAction.Nothing: DoNothing(done); break;

            default: break;
        }
    }

    void Attack(Player player, UnityAction done)
    {
        // The bubble is spawned at BattleManager's HumanPlayer, not at the player argument, and
        // destroyed after one second.
        var blop = GameObject.Instantiate(BattleManager.Instance.BubbleAttack, BattleManager.Instance.HumanPlayer.transform.position, Quaternion.identity);
        StartCoroutine(BattleManager.Instance.Delay(1f, () => { Destroy(blop.gameObject); }));

        var dmg = GetAttack();

        player.DecrementHP(dmg);
        BattleManager.Instance.ShowMessage(Name + " attacks " + player.Name + " for " + dmg + " damage!", () =>
        {
            done();
        });
    }

    void DoNothing(UnityAction done)
    {
        BattleManager.Instance.ShowMessage(Name + " gets distracted by some floating bubbles!",
            () =>
            {
                done();
            }
        );
    }

    void Heal(UnityAction done)
    {
        // Heals by DEF with a floor of 1, so DEF 0 still heals 1 point; the negative amount goes
        // through DecrementHP, which caps HP at Stat.HP and skips the damage animation.
        var heal = Mathf.Max(Stat.DEF, 1);
        DecrementHP(-heal);

        BattleManager.Instance.ShowMessage(Name + " is visibly regenerating for " + heal + " health!",
            () =>
            {
                done();
            }
        );
    }
}
