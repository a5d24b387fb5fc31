/*
 * Returns the first move of an engine reply, cutting off any "ponder" part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DAIBestMove
{
    public int StatusCode;
    public string Message;

    public string bestMove;
    List<string> moves;

    public string GetBestMove() {
        if (moves == null) {
            moves = new List<string>();
            // The split runs once and is cached: "b2e2 ponder h9g7" gives "b2e2" after Trim, and
            // later changes to bestMove are ignored.
            string[] strArr = bestMove.Split(new string[]{ "ponder" }, StringSplitOptions.None);
            if (strArr != null && strArr.Length > 0) {
                moves.AddRange(strArr);
            }
        }
        if (moves != null && moves.Count > 0) {
            return moves[0].Trim();
        }  
        return "";
    }
}
