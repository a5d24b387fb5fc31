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
        for (int fromRow = 0; fromRow < 10; fromRow++)
        {
            for (int fromCol = 0; fromCol < 9; fromCol++)
            {
                char piece = board[fromRow, fromCol];
                if (piece == '\0' || char.IsUpper(piece) != red) continue;
                foreach (int[] to in Targets(board, fromRow, fromCol))
                {
                    char taken = board[to[0], to[1]];
                    double value = taken == '\0' ? 0 : values[char.ToLower(taken)];
                    if (value <= bestTaken) continue;
                    bestTaken = value;
                    best = "" + (char)('a' + fromCol) + fromRow + (char)('a' + to[1]) + to[0];
                }
            }
        }
        return best;
    }

    /// <summary>The squares [row, col] the piece on that square may move to by its own rule.</summary>
    static List<int[]> Targets(char[,] board, int fromRow, int fromCol)
    {
        char piece = char.ToLower(board[fromRow, fromCol]);
        bool red = char.IsUpper(board[fromRow, fromCol]);
        var targets = new List<int[]>();
        if (piece == 'r' || piece == 'c')
        {
            foreach (int[] step in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } })
            {
                bool screen = false;
                int toRow = fromRow + step[0];
                int toCol = fromCol + step[1];
                while (toRow >= 0 && toRow < 10 && toCol >= 0 && toCol < 9)
                {
                    if (board[toRow, toCol] == '\0')
                    {
                        if (!screen) targets.Add(new[] { toRow, toCol });
                    }
                    else if (piece == 'r' || screen)
                    {
                        targets.Add(new[] { toRow, toCol });
                        break;
                    }
                    else screen = true;
                    toRow += step[0];
                    toCol += step[1];
                }
            }
        }
        for (int toRow = fromRow - 2; toRow <= fromRow + 2; toRow++)
        {
            for (int toCol = fromCol - 2; toCol <= fromCol + 2; toCol++)
            {
                if (toRow < 0 || toRow > 9 || toCol < 0 || toCol > 8) continue;
                if (Steps(board, fromRow, fromCol, toRow, toCol)) targets.Add(new[] { toRow, toCol });
            }
        }
        return targets.FindAll(to => board[to[0], to[1]] == '\0' || char.IsUpper(board[to[0], to[1]]) != red);
    }

    /// <summary>Whether the knight, elephant, advisor, king or pawn on the first square may step to the second (at most
    /// two rows and two columns away) by its own rule.</summary>
    static bool Steps(char[,] board, int fromRow, int fromCol, int toRow, int toCol)
    {
        char piece = char.ToLower(board[fromRow, fromCol]);
        bool red = char.IsUpper(board[fromRow, fromCol]);
        int rows = Math.Abs(toRow - fromRow);
        int cols = Math.Abs(toCol - fromCol);
        bool inPalace = toCol >= 3 && toCol <= 5 && (red ? toRow <= 2 : toRow >= 7);
        bool legFree = board[fromRow + (toRow - fromRow) / 2, fromCol + (toCol - fromCol) / 2] == '\0';
        int forward = red ? 1 : -1;
        bool acrossRiver = (fromRow >= 5) == red;
        switch (piece)
        {
            case 'n':
                return rows + cols == 3 && legFree;
            case 'b':
                return rows == 2 && cols == 2 && legFree && (toRow <= 4) == red;
            case 'a':
                return rows == 1 && cols == 1 && inPalace;
            case 'k':
                return rows + cols == 1 && inPalace;
            case 'p':
                return toCol == fromCol && toRow - fromRow == forward || toRow == fromRow && cols == 1 && acrossRiver;
            default:
                return false;
        }
    }
}
