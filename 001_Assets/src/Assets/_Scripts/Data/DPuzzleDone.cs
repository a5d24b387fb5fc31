/*
 * Holds a finished puzzle's id and its list_item string.
 */
using UnityEngine;

public class DPuzzleDone
{
    public string id;
    public string list_item;
}
