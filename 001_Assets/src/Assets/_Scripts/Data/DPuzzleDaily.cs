/*
 * Steps through the daily puzzle list, using the current_done counter as an index into data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DPuzzleDaily
{
    public List<DPuzzleItem> data;
    public int user_done;
    public string current_done;
    public string username_top;
    public string time_top;
    public string idrandom;
    public int freeHint;
    public int freeUndo;
    public int freeHeart;

    public string GetNext(string curid)
    {
        // Call HasNext first: an unknown id gives index -1 and returns the first id, while the
        // last id indexes past the end.
        int current_index = data.FindIndex(a => a.id.Equals(curid));
        return data[current_index + 1].id;
    }

    public bool HasNext(string curid)
    {
        int current_index = data.FindIndex(a => a.id.Equals(curid));
        return current_index < data.Count - 1;
    }

    public string GetCurrentId()
    {
        int index = 0;
        int.TryParse(current_done, out index);
        // An unparsable current_done counts as 0; an index at or past the list end returns "".
        if(data.Count > index)
        {
            return data[index].id;
        }
        return "";
    }

    public void AddDoneDaily()
    {
        int index = 0;
        int.TryParse(current_done, out index);
        // For example, "2" becomes "3", and an unparsable value becomes "1".
        current_done = (index + 1).ToString();
    }
}

public class DPuzzleDetail
{
    public DPuzzleItem data;
    public string current_item;
}

public class DPuzzleItem
{
    public string id;
    public string title;
    public string fen;
}
