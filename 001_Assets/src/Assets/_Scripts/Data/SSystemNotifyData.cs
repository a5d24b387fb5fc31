/*
 * Holds a notification key, an action code and its parameter.
 */
using System;
using UnityEngine;

[Serializable]
public class SSystemNotifyData
{
    public string key;
    public int action;
    public string param;
}
