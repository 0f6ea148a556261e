/*
 * Serializable data record for one item that Player can draw at random.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Item
{
    public string Name;
    public string Message;
    public int Damage;
    public GameObject EffectPrefab;
    public bool Active;
}
