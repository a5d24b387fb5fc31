using System;
using UnityEngine;
using VKSdk;

[Serializable]
public class SSystemNotifyData
{
    public string key;
    public int action;
    public string param;
}
