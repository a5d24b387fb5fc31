using UnityEngine;
using System;
using VKSdk;

[Serializable]
public class SLuckyNumberConfig
{
    public int price;
    public int turn1;
    public int turn2;
}
