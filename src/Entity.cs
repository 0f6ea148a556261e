/*
 * Shared base for combatants: Stats holds the configured maximums, and _hp and _mp hold current
 * values copied from them in Start. DecrementHP and DecrementMP change the current values and
 * refresh the attached InfoMeter. The HP path also drives the Animator's Damaged and Dead states.
 */
using UnityEngine;
using UnityEngine.Events;

public class Entity : MonoBehaviour
{
    [System.Serializable]
    public class Stats
    {
        public int LVL;
        public int HP;
        public int ATK;
        public int DEF;
        public int MP;

        public Stats(int lvl, int hp, int atk, int def, int mp)
        {
            LVL = lvl;
            HP = hp;
            ATK = atk;
            DEF = def;
            MP = mp;
        }

    }

    public enum Actions
    {
        Attack = 0,
        Defend = 1,
        Item = 2
    }

    public string Name;
    public Stats Stat;
    public Animator Anim;
    public bool DebugMode;
    public InfoMeter Info;

    static readonly int _dead = Animator.StringToHash("Dead");

    SpriteRenderer _sr;

    int _hp;
    int _mp;

    public int HP
    {
        get => _hp;
    }


    public int MP
    {
        get => _mp;
    }

    void Start()
    {
        // Replaces any Animator assigned in the inspector with the one on this object, or with
        // null if there is none.
        Anim = GetComponent<Animator>();
        _hp = Stat.HP;
        _mp = Stat.MP;
    }

    public void DecrementHP(int dmg)
    {
        // Clamping keeps HP within 0..Stat.HP, so a negative dmg heals: with max 10 and current 8,
        // dmg -5 gives 13, clamped to 10.
        _hp = Mathf.Clamp(_hp - dmg, 0, Stat.HP);
        // Only positive damage plays Damaged and updates Dead, so healing never clears the Dead
        // flag.
        if (dmg > 0 && Anim != null) { Anim.Play("Damaged", 0); Anim.SetBool(_dead, _hp <= 0); }

        if (Info != null)
        {
            Info.UpdateInfo(this);
        }
    }

    public void DecrementMP(int cost)
    {
        _mp -= cost;
        if (Info != null)
        {
            Info.UpdateInfo(this);
        }
    }

    void Update()
    {

    }

    public bool IsDead()
    {
        return _hp <= 0;
    }

    void SetVisible(bool visible)
    {
        if (_sr == null)
        {
            _sr = GetComponent<SpriteRenderer>();
        }
        _sr.enabled = visible;
    }

    public void DeathAnimationDone()
    {
        SetVisible(false);
        Debug.Log("Dead!");
    }
}
