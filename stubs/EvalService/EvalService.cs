// Stand-in for the game's AI evaluation service, which is outside the game: the game asks it through the web API
// ("aiEvalScore", a form with the query's type, a FEN with the moves played after it, and a search depth). No chess
// engine is rebuilt: for each position after a move (or for the FEN itself when no move follows), the score is read
// from the board, the material of red less that of black in pawns; its best move is the one, among the moves of the
// side to move in the board before it (each piece by its own rule, check ignored), after which that side's material
// is best, the first found on a tie: one move deep, no search. The web API stand-in (GameServer) answers the route
// with it, on 127.0.0.1.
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
    /// the row counted from red's side): for each move, the score after it and the best move in its stead, in the web
    /// API's {status, message, data} form.</summary>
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
            bool red = (parts[0].Trim() + " w").Split(' ')[1] != "b";
            string[] moves = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            foreach (string move in moves)
            {
                string best = BestMove(board, red);
                Play(board, move);
                red = !red;
                scores.Add(new { score = Material(board), bestMove = best });
            }
            if (moves.Length == 0) scores.Add(new { score = Material(board), bestMove = BestMove(board, red) });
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

    /// <summary>The move of that side after which its material is best (the most taken), the first found on a tie.</summary>
    static string BestMove(char[,] board, bool red)
    {
        string best = "";
        double bestTaken = -1;
        for (int r = 0; r < 10; r++)
            for (int c = 0; c < 9; c++)
                if (board[r, c] != '\0' && char.IsUpper(board[r, c]) == red)
                    foreach (int[] to in Targets(board, r, c))
                    {
                        char taken = board[to[0], to[1]];
                        double value = taken == '\0' ? 0 : values[char.ToLower(taken)];
                        if (value > bestTaken) { bestTaken = value; best = "" + (char)('a' + c) + r + (char)('a' + to[1]) + to[0]; }
                    }
        return best;
    }

    /// <summary>The squares [row, col] the piece on that square may move to by its own rule.</summary>
    static List<int[]> Targets(char[,] b, int r, int c)
    {
        char p = char.ToLower(b[r, c]);
        bool red = char.IsUpper(b[r, c]);
        var to = new List<int[]>();
        if (p == 'r' || p == 'c')
            foreach (int[] d in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } })
            {
                bool screen = false;
                for (int y = r + d[0], x = c + d[1]; y >= 0 && y < 10 && x >= 0 && x < 9; y += d[0], x += d[1])
                {
                    if (b[y, x] == '\0') { if (!screen) to.Add(new[] { y, x }); }
                    else if (p == 'r' || screen) { to.Add(new[] { y, x }); break; }
                    else screen = true;
                }
            }
        for (int dy = -2; dy <= 2; dy++)
            for (int dx = -2; dx <= 2; dx++)
            {
                int y = r + dy, x = c + dx, ay = Math.Abs(dy), ax = Math.Abs(dx);
                if (y < 0 || y > 9 || x < 0 || x > 8) continue;
                bool palace = x >= 3 && x <= 5 && (red ? y <= 2 : y >= 7);
                if (p == 'n' ? ay + ax == 3 && b[r + dy / 2, c + dx / 2] == '\0'
                    : p == 'b' ? ay == 2 && ax == 2 && b[r + dy / 2, c + dx / 2] == '\0' && (y <= 4) == red
                    : p == 'a' ? ay == 1 && ax == 1 && palace
                    : p == 'k' ? ay + ax == 1 && palace
                    : p == 'p' && (dx == 0 && dy == (red ? 1 : -1) || dy == 0 && ax == 1 && (r >= 5) == red))
                    to.Add(new[] { y, x });
            }
        return to.FindAll(t => b[t[0], t[1]] == '\0' || char.IsUpper(b[t[0], t[1]]) != red);
    }
}
