/*
 * Holds a price and two turn values; SGameConfig's constructor sets 5000, 12 and 20.
 */
using UnityEngine;
using System;

[Serializable]
public class SLuckyNumberConfig
{
    public int price;
    public int turn1;
    public int turn2;
}
