/*
 * Parses an engine suggestion string into items and picks one to play. Items are separated by '|',
 * fields by ',', and each field is a key:value pair, so "move:b2e2,score:30,note:! good" yields
 * one item. GetBestMove prefers a note starting with "!", then "*", then the first item.
 * GetSfsMove turns a four-character move into an SfsMove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DAISuggestList
{
    public List<DAISuggestItem> suggests;
    public bool isGameOver;

    public DAISuggestList()
    {

    }

    public DAISuggestList(string data)
    {
        // Any text lacking "move" marks game over and leaves suggests null, so GetBestMove then
        // returns null.
        if (!data.Contains("move"))
        {
            isGameOver = true;
            return;
        }
        suggests = new List<DAISuggestItem>();
        string[] items = data.Split('|');
        foreach(string item in items)
        {
            suggests.Add(new DAISuggestItem(item));
        }
    }

    public DAISuggestItem GetBestMove()
    {
        if(suggests != null && suggests.Count > 0)
        {
            DAISuggestItem move = suggests.FirstOrDefault(a => a.noteKey.Equals("!"));
            if(move == null)
            {
                move = suggests.FirstOrDefault(a => a.noteKey.Equals("*"));
            }
            if (move == null)
            {
                move = suggests[0];
            }
            return move;
        }
        return null;
    }
}

public class DAISuggestItem
{
    public string move;
    public int score;
    public int rank;
    public string note;
    public string noteKey;

    public DAISuggestItem()
    {

    }

    public DAISuggestItem(string data)
    {
        // Stays "?" when no note field is present, so such items only win as the fallback.
        noteKey = "?";
        string[] items = data.Split(',');
        foreach (string item in items)
        {
            string[] values = item.Split(':');
            // A field whose value holds another ':' splits into three parts and is dropped;
            // unparsable numbers leave score or rank at 0.
            if(values.Length == 2)
            {
                switch (values[0])
                {
                    case "move": move = values[1]; break;
                    case "score": int.TryParse(values[1], out score); break;
                    case "rank": int.TryParse(values[1], out rank); break;
                    case "note": 
                        note = values[1];
                        try
                        {
                            noteKey = values[1].Split(' ')[0];
                        }
                        catch
                        {

                        }
                        break;
                }
            }
        }
    }

    public SfsMove GetSfsMove()
    {
        if (move.Length == 4)
        {
            return new SfsMove(move);
        }
        return null;
    }
}
