/*
 * Player combatant driven from outside: Attack deals ATK damage to the enemy and returns the
 * amount for display, and GetItem draws a random item, which throws on an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(SpriteRenderer))]
public class Player : Entity
{
    public List<Item> Items;

    int GetAttackValue()
    {
        return Stat.ATK;
    }

    public int Attack(Enemy enemy)
    {
        var dmg = GetAttackValue();
        enemy.DecrementHP(dmg);
        return dmg;
    }

    public void Defend()
    {
        Debug.Log("You DEFEND!");
    }

    public Item GetItem()
    {
        return Items[UnityEngine.Random.Range(0, Items.Count)];
    }

}
