/*
 * Plain holders for engine evaluation replies: a scored move, a status-tagged list of them, and
 * one position snapshot with FEN, last move and a check flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class DAIEvalScore
{
    public double score;
    public string bestMove;
}

[System.Serializable]
public class DAIEvalScoreList
{
    public int StatusCode;
    public string Message;
    public List<DAIEvalScore> gameScores;

    public DAIEvalScoreList()
    {
        gameScores = new List<DAIEvalScore>();        
    }
}

[System.Serializable]
public class DAIEvalScoreDot
{
    public string fen;
    public string booty;
    public string lastMove;
    public bool isCheck;
}
