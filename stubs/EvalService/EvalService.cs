// Stand-in for the game's AI evaluation service, which is outside the game: the game asks it through the web API
// ("aiEvalScore", a form with the query's type, a FEN with the moves played after it, and a search depth). No chess
// engine is rebuilt: for each position after a move (or for the FEN itself when no move follows), the score is read
// from the board, the material of red less that of black in pawns, and no best move is given. The web API stand-in
// (GameServer) answers the route with it, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Newtonsoft.Json;

public static class EvalService
{
    /// <summary>Where the web API's route of the service answers (ApiList's path under the API domain).</summary>
    public const string Path = "/api/aiEvalScore";

    static readonly Dictionary<char, double> values = new Dictionary<char, double>
    {
        { 'r', 9 }, { 'c', 4.5 }, { 'n', 4 }, { 'b', 2 }, { 'a', 2 }, { 'p', 1 }, { 'k', 0 },
    };

    /// <summary>The answer to a posted form (fen: "&lt;fen&gt; moves m1 m2 …", a move "h2e2" from the column letter and
    /// the row counted from red's side): one score for each position, in the web API's {status, message, data} form.</summary>
    public static string Answer(string form)
    {
        NameValueCollection fields = HttpUtility.ParseQueryString(form ?? "");
        var scores = new List<object>();
        int status = 200;
        string message = "";
        try
        {
            string[] parts = (fields["fen"] ?? "").Split(new[] { " moves" }, StringSplitOptions.None);
            char[,] board = ReadFen(parts[0]);
            string[] moves = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            foreach (string move in moves)
            {
                Play(board, move);
                scores.Add(new { score = Material(board), bestMove = "" });
            }
            if (moves.Length == 0) scores.Add(new { score = Material(board), bestMove = "" });
        }
        catch (Exception)
        {
            status = 400;
            message = "Invalid position";
            scores.Clear();
        }
        return JsonConvert.SerializeObject(new { status = 0, message = "", data = new { StatusCode = status, Message = message, gameScores = scores } });
    }

    /// <summary>The board of a FEN's placement: [row, col], row 0 red's back rank (the FEN's last rank).</summary>
    static char[,] ReadFen(string fen)
    {
        string[] ranks = fen.Trim().Split(' ')[0].Split('/');
        if (ranks.Length != 10) throw new FormatException(fen);
        var board = new char[10, 9];
        for (int r = 0; r < 10; r++)
        {
            int col = 0;
            foreach (char c in ranks[r])
            {
                if (char.IsDigit(c)) col += c - '0';
                else board[9 - r, col++] = c;
            }
            if (col != 9) throw new FormatException(fen);
        }
        return board;
    }

    static void Play(char[,] board, string move)
    {
        int fromCol = move[0] - 'a', fromRow = move[1] - '0', toCol = move[2] - 'a', toRow = move[3] - '0';
        if (board[fromRow, fromCol] == '\0') throw new FormatException(move);
        board[toRow, toCol] = board[fromRow, fromCol];
        board[fromRow, fromCol] = '\0';
    }

    static double Material(char[,] board)
    {
        double score = 0;
        foreach (char c in board)
        {
            if (c == '\0') continue;
            score += char.IsUpper(c) ? values[char.ToLower(c)] : -values[c];
        }
        return score;
    }
}
