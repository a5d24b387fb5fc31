/*
 * Represents a lesson as a starting position plus a tree of moves, and converts between that tree
 * and a flat, list-based form. DLesson builds a 10-by-9 character board from fen or from a piece
 * list. MapMove then replays DLessonMoveListJson lists recursively on copies of that board to
 * produce linked DLessonMove nodes, filling in captured pieces, positions and branch links.
 * DLessonJson does the reverse: it walks the DLessonMove tree, opens a new list at every move with
 * more than one continuation, and records that list's index in idLists. moveNexts and moveBack
 * link a move to its children and parent, while nodeNext and nodeBack link moves to the
 * surrounding branch points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class DLesson
{
    public string authorId;
    public string authorName;
    public string group;
    public string lesson;
    public bool redStart;
    public string createTime;

    public DLessonMove move;
    public List<DLessonChess> chesses;
    public string fen;

    /// <summary>
    /// Ten rows by nine columns once Init has run. MapMove and the fen-moves constructor work on
    /// clones and never change it.
    /// </summary>
    char[,] charBoard;

    /// <summary>
    /// Starts with a lone red root move that has no children, and the move tree grows from it.
    /// </summary>
    public DLesson()
    {
        chesses = new List<DLessonChess>();
        move = new DLessonMove();
        move.isRed = true;
        group = "";
        lesson = "";
        fen = "";
    }

    public DLesson(DLessonBoard lessonBoard)
    {
        move = new DLessonMove();
        move.isRed = true;
        // The root points nodeBack at itself, and HasNodeBack treats a self link as no link.
        move.nodeBack = move;
        group = "";
        lesson = "";
        chesses = lessonBoard.chesses;
        fen = lessonBoard.fen;
        redStart = true;

        List<DLessonMoveListJson> moveLists = null;
        // A fen of the form "<position> moves <m1> <m2> ..." is split so that fen keeps only the
        // position and the moves become a single list.
        if (!String.IsNullOrEmpty(this.fen) && this.fen.Contains(" moves "))
        {
            string[] fens = this.fen.Split(new string[] { " moves " }, StringSplitOptions.None);
            this.fen = fens[0];

            this.Init();

            DLessonMoveListJson moveListJson = new DLessonMoveListJson()
            {
                id = 0,
                moves = new List<DLessonMoveJson>()
            };
            // Placeholder root with an empty rank. MapMove skips board updates for empty ranks, so
            // this entry only serves as the first node of the tree.
            moveListJson.moves.Add(new DLessonMoveJson() { colTo = 0, rowTo = 0, colFrom = 0, rowFrom = 0, isRed = true, rank = "", desc = "" });
            moveLists = new List<DLessonMoveListJson>();
            moveLists.Add(moveListJson);

            // The clone is replayed move by move only to read which piece stands on each from
            // square, so each move's rank and isRed match the moving piece. Uppercase pieces are
            // red.
            char[,] charBoardTemp = (char[,])charBoard.Clone();
            string[] fenMoves = fens[1].Split(' ');
            int colFrom = 0;
            int colTo = 0;
            int rowFrom = 0;
            int rowTo = 0;
            for (int j = 0; j < fenMoves.Length; j++)
            {
                char[] chars = fenMoves[j].ToCharArray();
                colFrom = ThisGameManager.GetChessColByChar(chars[0]);
                colTo = ThisGameManager.GetChessColByChar(chars[2]);
                // Rows are flipped for the board, so digit 0 maps to row 9 and digit 9 to row 0.
                // The DLessonMoveJson keeps the unflipped digits, and MapMove applies the same
                // flip later.
                rowFrom = Mathf.Abs((int)(Char.GetNumericValue(chars[1])) - 9);
                rowTo = Mathf.Abs((int)(Char.GetNumericValue(chars[3])) - 9);

                DLessonMoveJson move = new DLessonMoveJson(fenMoves[j]);
                moveListJson.moves.Add(move);

                move.rank = ChessBase.GetServerStringTypeByFEN(charBoardTemp[rowFrom, colFrom]);
                move.isRed = char.IsUpper(charBoardTemp[rowFrom, colFrom]);

                charBoardTemp[rowTo, colTo] = charBoardTemp[rowFrom, colFrom];
                charBoardTemp[rowFrom, colFrom] = ' ';
            }
        }
        else
        {
            Init();
        }

        // Without a moves suffix, move stays the bare root set up above.
        if (moveLists != null && moveLists.Count > 0 && moveLists[0].moves.Count > 0)
        {
            string booty = "";
            this.move = MapMove(moveLists, 0, charBoard, null, booty, 0);
            this.move.fen = this.fen;
        }
    }

    public DLesson(DLessonJson lessonJson)
    {
        authorId = lessonJson.authorId;
        authorName = lessonJson.authorName;
        group = lessonJson.group;
        lesson = lessonJson.lesson;
        redStart = lessonJson.redStart;
        createTime = lessonJson.createTime;
        chesses = lessonJson.chesses;
        fen = lessonJson.fen;

        Init();

        // Only list 0 is an entry point. The other lists are reached through idLists.
        if (lessonJson.moveLists != null && lessonJson.moveLists.Count > 0)
        {
            lessonJson.moveLists.OrderBy(a => a.id);
            if (lessonJson.moveLists[0].moves.Count > 0)
            {
                string booty = "";
                this.move = MapMove(lessonJson.moveLists, 0, charBoard, null, booty, 0);
                this.move.fen = this.fen;
            }
        }
    }

    /// <summary>
    /// Uses fen when it is present. Otherwise it builds the board from the piece list and stores
    /// the fen produced from that board.
    /// </summary>
    public async void Init()
    {
        charBoard = new char[10, 9];
        if (!String.IsNullOrEmpty(fen))
        {
            charBoard = ThisGameManager.GetCharBoardFromFen(fen);
        }
        else
        {
            charBoard = ThisGameManager.GetCharBoardFromLessonChess(chesses);
            fen = ThisGameManager.GetFenFromCharBoard(charBoard);
        }
    }

    /// <summary>
    /// Turns the list at index into a chain of DLessonMove and returns its first node. The board
    /// and booty string are local to the call, so sibling branches all start from the position the
    /// parent passed in. nodeBack is the branch move that led here, or null for the top list, in
    /// which case the moves point back to the chain's first node. turnCount counts the real moves
    /// played before this chain.
    /// </summary>
    public DLessonMove MapMove(List<DLessonMoveListJson> moveLists, int index, char[,] charBoardParent, 
                                DLessonMove nodeBack, string fBootyParent, int turnCount)
    {
        
        DLessonMove result = null;
        DLessonMove dMoveParent = null;
        DLessonMove dMoveTemp = null;
        List<DLessonMove> lastMoveBacks = new List<DLessonMove>();
        char[,] charBoardTemp = charBoardParent.Clone() as char[,];
        string fBooty = (string)fBootyParent.Clone();

        DLessonMoveListJson moveList = moveLists[index];
        if (moveList != null && moveList.moves != null && moveList.moves.Count > 0)
        {
            DLessonMoveJson moveJson = null;
            for (int i = 0; i < moveList.moves.Count; i++)
            {
                moveJson = moveList.moves[i];
                dMoveTemp = new DLessonMove(moveJson);
                // Stores the count from before this move is applied.
                dMoveTemp.turnCount = turnCount;

                // Moves with an empty or "NONE" rank, such as the placeholder root, are linked
                // into the tree without touching the board or the turn count.
                if (!String.IsNullOrEmpty(dMoveTemp.rank) && !dMoveTemp.rank.Equals("NONE"))
                {
                    // Stored rows are flipped to board rows, so for example rowTo 0 becomes board
                    // row 9.
                    int rTo = Mathf.Abs(moveJson.rowTo - 9);
                    int rFrom = Mathf.Abs(moveJson.rowFrom - 9);
                    turnCount++;

                    // A non-blank target square means a capture. The captured piece type is saved
                    // on the move and appended to the running booty string that is passed down to
                    // branches.
                    if (charBoardTemp[rTo, moveJson.colTo] != ' ')
                    {
                        dMoveTemp.rankBooty = ChessBase.GetServerStringTypeByFEN(charBoardTemp[rTo, moveJson.colTo]);
                        fBooty += dMoveTemp.rankBooty;
                    }

                    char ch = charBoardTemp[rFrom, moveJson.colFrom];
                    // A piece marked 'h' or 'H' is replaced, before it moves, by the piece built
                    // from the move's rank and colour, so the board shows that piece from then on.
                    if (ch == 'h' || ch == 'H')
                    {
                        charBoardTemp[rFrom, moveJson.colFrom] = ThisGameManager.GetFENChessFromServerType(dMoveTemp.rank, dMoveTemp.isRed);
                    }

                    charBoardTemp[rTo, moveJson.colTo] = charBoardTemp[rFrom, moveJson.colFrom];
                    charBoardTemp[rFrom, moveJson.colFrom] = ' ';
                }

                // Each move becomes the only child of the previous move in this list.
                if (dMoveParent != null)
                {
                    dMoveParent.AddMoveNext(dMoveTemp);
                }

                dMoveTemp.moveBack = dMoveParent;
                dMoveParent = dMoveTemp;

                if (result == null)
                {
                    result = dMoveParent;
                }

                dMoveTemp.nodeBack = nodeBack == null ? result : nodeBack;

                // A move with idLists is a branch point. It receives the position and booty after
                // it, every earlier move of this list points nodeNext at it, and each listed move
                // list is mapped from the current board as one of its children. The loop then
                // stops, so a branch point is always the last move read from its list.
                if (moveJson.idLists != null && moveJson.idLists.Count > 0)
                {
                    dMoveParent.fen = ThisGameManager.GetFenFromCharBoard(charBoardTemp);
                    dMoveParent.fenBooty = fBooty;

                    lastMoveBacks.ForEach(delegate (DLessonMove a){
                        a.nodeNext = dMoveParent;
                    });

                    for (int j = 0; j < moveJson.idLists.Count; j++)
                    {
                        DLessonMove move = MapMove(moveLists, moveJson.idLists[j], charBoardTemp, dMoveParent, fBooty, turnCount);
                        dMoveParent.AddMoveNext(move);
                        move.moveBack = dMoveParent;
                    }
                    break;

                }
                else
                {
                    lastMoveBacks.Add(dMoveParent);
                }

            }

            // Reached when the list ended without a branch point. The last move stores the final
            // position, and every move in the list, including the last one, points nodeNext at it.
            // HasNodeNext ignores that self link.
            if (lastMoveBacks.Count > 0 && lastMoveBacks[0].nodeNext == null)
            {
                dMoveParent.fen = ThisGameManager.GetFenFromCharBoard(charBoardTemp);
                lastMoveBacks.ForEach(delegate (DLessonMove a) {
                    a.nodeNext = dMoveParent;
                });
            }

        }

        lastMoveBacks = null;
        return result;
    }

    public bool HasMoveNext()
    {
        return move != null && move.HasMoveNext();
    }

    public bool HasNodeNext()
    {
        return move != null && move.HasNodeNext();
    }

    /// <summary>
    /// Returns the root move's description, or an empty string when there is no move.
    /// </summary>
    public string GetFirstDesc()
    {
        if (move == null)
            return "";
        return move.desc;
    }

    public void SetTime()
    {
        // Uses the device's local clock, not a server time.
        this.createTime = DateTime.Now.ToString("dd/MM/yyyy");
    }

}

public class DLessonChess
{
    public int col;
    public int row;
    public bool isRed;
    public string rank;

    public ChessPlayer GetChessPlayer()
    {
        if (!isRed)
            return ChessPlayer.BLACK;
        return ChessPlayer.RED;
    }
}

public class DLessonMove
{
    public int colTo;
    public int rowTo;
    public int colFrom;
    public int rowFrom;

    public bool isRed;
    public string rank;
    public string desc;

    /// <summary>
    /// Children of this move, null until the first child is added. More than one entry marks a
    /// branch point.
    /// </summary>
    public List<DLessonMove> moveNexts;

    /// <summary>
    /// moveBack is the parent move. nodeNext and nodeBack point to the next and previous branch
    /// point or chain end, as set by DLesson.MapMove.
    /// </summary>
    public DLessonMove moveBack;
    public DLessonMove nodeNext;
    public DLessonMove nodeBack;
    public string fen;
    public string fenBooty;
    public string rankBooty;
    public int turnCount;

    public DLessonMove()
    {
        this.desc = "";
    }

    public DLessonMove(DLessonMoveJson moveJson)
    {
        colTo = moveJson.colTo;
        rowTo = moveJson.rowTo;

        colFrom = moveJson.colFrom;
        rowFrom = moveJson.rowFrom;

        isRed = moveJson.isRed;
        rank = moveJson.rank;
        desc = moveJson.desc;

        moveNexts = null;
        moveBack = null;
        nodeNext = null;
        nodeBack = null;
        fen = null;
        rankBooty = null;
        fenBooty = null;
    }

    public bool HasMoveNext()
    {
        return moveNexts != null && moveNexts.Count > 0;
    }

    public bool HasManyMoveNext()
    {
        return moveNexts != null && moveNexts.Count > 1;
    }

    public bool HasMoveBack()
    {
        return moveBack != null;
    }

    /// <summary>
    /// False for a move directly after the placeholder root, because that root's rank is empty.
    /// </summary>
    public bool HasMoveBackReal()
    {
        return moveBack != null && !String.IsNullOrEmpty(moveBack.rank);
    }

    public bool HasNodeNext()
    {
        // MapMove links a chain's last move to itself, so a self link counts as none.
        return nodeNext != null && (nodeNext != this);
    }

    public bool HasNodeBack()
    {
        return nodeBack != null && (nodeBack != this);
    }

    public bool IsNodeNextEqual(DLessonMove node)
    {
        return nodeNext != null && nodeNext.Equals(node);
    }

    public void AddMoveNext(DLessonMove move)
    {
        if (moveNexts == null)
            moveNexts = new List<DLessonMove>();

        moveNexts.Add(move);
    }

    public ChessPlayer GetChessPlayer()
    {
        if (!isRed)
            return ChessPlayer.BLACK;
        return ChessPlayer.RED;
    }

    /// <summary>
    /// Returns the existing child with the same from and to squares, ignoring rank and colour, or
    /// appends a new one. Repeated calls for the same move therefore reuse one node.
    /// </summary>
    public DLessonMove AddMove(int colFrom, int rowFrom, int colTo, int rowTo, string rank, bool isRed)
    {
        if (moveNexts == null)
            moveNexts = new List<DLessonMove>();

        DLessonMove result = moveNexts.FirstOrDefault(a => a.colFrom == colFrom && a.rowFrom == rowFrom
            && a.colTo == colTo && a.rowTo == rowTo);

        if (result == null)
        {
            result = new DLessonMove()
            {
                colFrom = colFrom,
                rowFrom = rowFrom,
                colTo = colTo,
                rowTo = rowTo,
                rank = rank,
                isRed = isRed,
                moveNexts = new List<DLessonMove>()
            };
            moveNexts.Add(result);
        }

        return result;
    }

    /// <summary>
    /// Looks up a child by rank alone. A new child copies this move's own squares and colour and
    /// takes the given rank.
    /// </summary>
    public DLessonMove AddChessUp(string rank)
    {
        if (moveNexts == null)
            moveNexts = new List<DLessonMove>();

        DLessonMove result = moveNexts.FirstOrDefault(a => a.rank.Equals(rank));
        
        if (result == null)
        {
            result = new DLessonMove()
            {
                colFrom = colFrom,
                rowFrom = rowFrom,
                colTo = colTo,
                rowTo = rowTo,
                rank = rank,
                isRed = isRed,
                moveNexts = new List<DLessonMove>()
            };
            moveNexts.Add(result);
        }

        return result;
    }

    public void SetLastMove(DLessonMove last)
    {
        if (moveBack == null)
            moveBack = last;
    }

    public void SetRankBooty(string booty)
    {
        if (String.IsNullOrEmpty(rankBooty))
            rankBooty = booty;
    }

    /// <summary>
    /// Sets nodeNext only if it is unset, then repeats on the parent. The walk up stops at the
    /// first ancestor that already has a nodeNext.
    /// </summary>
    public void SetNodeNext(DLessonMove node)
    {
        if (nodeNext == null)
        {
            nodeNext = node;
            if (moveBack != null)
                moveBack.SetNodeNext(node);
        }
    }

    /// <summary>
    /// While nodeNext equals node, clears nodeNext and fen and moves on to the parent. It stops at
    /// the first move that points elsewhere.
    /// </summary>
    public void RemoveNodeNext(DLessonMove node)
    {
        if (nodeNext != null && node != null && nodeNext.Equals(node))
        {
            nodeNext = null;
            if (!String.IsNullOrEmpty(fen))
                fen = "";
            if (moveBack != null)
                moveBack.RemoveNodeNext(node);
        }
    }

    public void SetNodeBack(DLessonMove node)
    {
        if (nodeBack == null)
            nodeBack = node;
    }

    /// <summary>
    /// Swaps nodeOld for nodeNew here and down a chain of single children. It stops at a move with
    /// several children or at one whose nodeBack differs.
    /// </summary>
    public void ReplateNodeBack(DLessonMove nodeOld, DLessonMove nodeNew)
    {
        if (nodeBack != null && nodeBack.Equals(nodeOld))
        {
            nodeBack = nodeNew;
            if (moveNexts != null && moveNexts.Count == 1)
                moveNexts[0].ReplateNodeBack(nodeOld, nodeNew);
        }
    }
}

public class DLessonJson
{
    public string authorId;
    public string authorName;
    public string group;
    public string lesson;
    public bool redStart;
    public string createTime;

    public string fen;
    
    /// <summary>
    /// List 0 holds the main line, and other lists are referenced by their index through idLists.
    /// </summary>
    public List<DLessonMoveListJson> moveLists;
    
    [Obsolete("Use 'fen' instead")]
    public List<DLessonChess> chesses;

    public DLessonJson()
    {
    }
    
    /// <summary>
    /// Serializes the tree rooted at dLesson.move into list 0 and any further lists. dLesson.move
    /// must not be null.
    /// </summary>
    public DLessonJson(DLesson dLesson)
    {
        authorId = dLesson.authorId;
        authorName = dLesson.authorName;
        group = dLesson.group;
        lesson = dLesson.lesson;
        redStart = dLesson.redStart;
        createTime = dLesson.createTime;
        fen = dLesson.fen;

        moveLists = new List<DLessonMoveListJson>();
        DLessonMoveListJson dMoveListJson = new DLessonMoveListJson(0);
        moveLists.Add(dMoveListJson);
        MapMove(dLesson.move, dMoveListJson);
    }

    /// <summary>
    /// A single continuation stays in the current list, so the list grows along the line. At a move
    /// with several children, each child starts a new list whose id equals its position in
    /// moveLists and is recorded in this move's idLists, which is how DLesson.MapMove finds it.
    /// Example: root, A, then B or C gives list 0 [root, A(1,2)], list 1 [B...] and list 2 [C...].
    /// </summary>
    private void MapMove(DLessonMove move, DLessonMoveListJson moveList)
    {
        DLessonMoveJson moveJson = new DLessonMoveJson(move);
        moveList.moves.Add(moveJson);

        if (move.HasMoveNext())
        {
            if (move.moveNexts.Count == 1)
            {
                MapMove(move.moveNexts[0], moveList);
            }
            else
            {
                for (int i = 0; i < move.moveNexts.Count; i++)
                {
                    // The count is read before Add, so the id matches the new list's index even
                    // after deeper recursion has appended lists for earlier siblings.
                    int index = moveLists.Count;
                    moveJson.AddIdList(index);
                    DLessonMoveListJson listJsonTemp = new DLessonMoveListJson(index);
                    moveLists.Add(listJsonTemp);
                    MapMove(move.moveNexts[i], listJsonTemp);
                }
            }
        }
    }
}

public class DLessonMoveListJson
{
    public int id;
    public List<DLessonMoveJson> moves;

    public DLessonMoveListJson()
    {
        moves = new List<DLessonMoveJson>();
    }

    public DLessonMoveListJson(int idTemp)
    {
        id = idTemp;
        moves = new List<DLessonMoveJson>();
    }
}

public class DLessonMoveJson
{
    public int colTo;
    public int rowTo;

    public int colFrom;
    public int rowFrom;

    public bool isRed;
    public string rank;
    public string desc;

    public List<int> idLists;

    public DLessonMoveJson()
    {
        idLists = null;
    }

    public DLessonMoveJson(DLessonMove dMove)
    {
        colTo = dMove.colTo;
        rowTo = dMove.rowTo;

        colFrom = dMove.colFrom;
        rowFrom = dMove.rowFrom;

        isRed = dMove.isRed;
        rank = dMove.rank;
        desc = dMove.desc;

        idLists = null;
    }

    /// <summary>
    /// Parses a four-character move, with column letters at positions 0 and 2 and row digits at
    /// positions 1 and 3, keeping the rows unflipped. Any other length leaves colFrom at -1 and the
    /// rest at 0.
    /// </summary>
    public DLessonMoveJson(string fenMove)
    {
        if (fenMove.Length == 4)
        {
            char[] chars = fenMove.ToCharArray();
            colFrom = ThisGameManager.GetChessColByChar(chars[0]);
            colTo = ThisGameManager.GetChessColByChar(chars[2]);
            rowFrom = (int)(Char.GetNumericValue(chars[1]));
            rowTo = (int)(Char.GetNumericValue(chars[3]));
        }
        else
        {
            colFrom = -1;
        }
    }

    public void AddIdList(int id)
    {
        if (idLists == null)
            idLists = new List<int>();

        idLists.Add(id);
    }
}
