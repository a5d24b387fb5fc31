/*
 * Computes a king's own safe steps and holds the check and pin data for its side. LoadEnemies
 * gathers both sides' pieces and points each teammate's king field here. LoadTeammateLock then
 * scans every enemy: it records checking pieces in chessAttacking, answering squares in itemBlocks
 * and forbidden squares in itemTeamateNotMoves, and sets lock flags and dangerous pieces on pinned
 * teammates. Teammates read itemBlocks and itemTeamateNotMoves while loading their moves, so they
 * see the result of the last LoadTeammateLock call. The king's own steps must pass CheckCanMove,
 * which replays each enemy's attack pattern against the target square.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChessKing : ChessBase
{
    /// <summary>
    /// Pieces of this king's side; LoadEnemies and AddChessEnemyAndTeammate point each one's king
    /// field at this king.
    /// </summary>
    [HideInInspector]
    public List<ChessBase> chessTeammates;
    /// <summary>
    /// Opponent pieces that LoadTeammateLock and CheckCanMove test for attacks; HasChessDie drops
    /// captured ones.
    /// </summary>
    [HideInInspector]
    public List<ChessBase> chessEnemies;
    /// <summary>
    /// Enemies that the last LoadTeammateLock found giving check; IsCheckmate is true whenever this
    /// list is non-empty.
    /// </summary>
    [HideInInspector]
    public List<ChessBase> chessAttacking;
    /// <summary>
    /// Squares where a teammate can answer a check: each checker's square, plus the squares a rook
    /// or cannon scan returns through its out list, or the empty eye or leg square of a bishop or
    /// knight. Teammates intersect their moves with this list, and Distinct removes repeats when
    /// several checkers share squares.
    /// </summary>
    [HideInInspector]
    public List<TableItem> itemBlocks;
    /// <summary>
    /// Squares teammates must not enter. It is filled from a cannon's out list when no piece stands
    /// between the cannon and the king, since a piece landing there would become the single screen
    /// the cannon needs to check. Teammates subtract it from their moves.
    /// </summary>
    [HideInInspector]
    public List<TableItem> itemTeamateNotMoves;

    #region Di chuyen
    public override void LoadTableItem()
    {
        base.LoadTableItem();
        LoadTableItem(0, 1);
        LoadTableItem(0, -1);
        LoadTableItem(1, 0);
        LoadTableItem(-1, 0);
        Unlock();
        // Passes every collected square through CheckCanMove again and keeps the survivors in a
        // new list; itemAttacks is left as the step helper built it.
        List<TableItem> itemRes = new List<TableItem>();
        foreach (TableItem item in itemCanMoves)
        {
            if (CheckCanMove(item))
            {
                itemRes.Add(item);
            }
        }
        itemCanMoves = itemRes;
    }

    /// <summary>
    /// IsMyHome bounds the king's steps. An occupied target counts only when it holds an enemy, and
    /// any target counts only when CheckCanMove finds no live enemy attacking it.
    /// </summary>
    public void LoadTableItem(int x, int y)
    {
        if (IsMyHome(itemNow.x + x, itemNow.y + y) == false)
        {
            return;
        }
        TableItem item = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
        if (item != null)
        {
            if (item.HasChess())
            {
                if (item.HasEnemy(player) && CheckCanMove(item))
                {
                    itemCanMoves.Add(item);
                    itemAttacks.Add(item);
                }
            }
            else if (CheckCanMove(item))
            {
                itemCanMoves.Add(item);
            }
        }
    }

    /// <summary>
    /// Besides the base reset, empties all five king lists so stale check and pin data cannot
    /// narrow later move loads.
    /// </summary>
    public override void Clear(bool keepDrag = false)
    {
        base.Clear(keepDrag);
        chessTeammates.Clear();
        chessEnemies.Clear();
        chessAttacking.Clear();
        itemBlocks.Clear();
        itemTeamateNotMoves.Clear();
    }

    public void ClearFromAnim()
    {
        Clear();
    }
    #endregion

    #region King
    /// <summary>
    /// Replaces the enemy and teammate lists from GamePlayManager and recreates chessAttacking and
    /// itemTeamateNotMoves empty; itemBlocks keeps its existing instance.
    /// </summary>
    public void LoadEnemies()
    {
        chessEnemies = GamePlayManager.Instance.FindAllEnemyChess(player);
        chessTeammates = GamePlayManager.Instance.FindAllTeammateChess(player);
        chessTeammates.ForEach(a => { a.king = this; });
        chessAttacking = new List<ChessBase>();
        itemTeamateNotMoves = new List<TableItem>();
    }

    /// <summary>
    /// The piece may belong to either side, so it is removed from both lists; removing a piece that
    /// a list does not hold leaves that list unchanged.
    /// </summary>
    public void HasChessDie(ChessBase chess)
    {
        chessEnemies.Remove(chess);
        chessTeammates.Remove(chess);
    }

    /// <summary>
    /// Sorts a piece onto its side by player and, for a teammate, links its king field here as
    /// LoadEnemies does.
    /// </summary>
    public void AddChessEnemyAndTeammate(ChessBase chess)
    {
        if (chess.player == player)
        {
            chessTeammates.Add(chess);
            chess.king = this;
        }
        else
        {
            chessEnemies.Add(chess);
        }
    }

    /// <summary>
    /// Only tests whether the last LoadTeammateLock found any checker; it does not look for
    /// escapes, so it is true for any check.
    /// </summary>
    public bool IsCheckmate()
    {
        return chessAttacking.Count > 0;
    }

    /// <summary>
    /// With suggetChessOn off, it returns before clearing, so chessAttacking, itemBlocks and
    /// itemTeamateNotMoves keep whatever they held before.
    /// </summary>
    public void LoadTeammateLock()
    {
        if (DatabaseManager._setting.suggetChessOn == false)
        {
            return;
        }
        chessAttacking.Clear();
        itemBlocks.Clear();
        itemTeamateNotMoves.Clear();
        // Each enemy is tested for a direct attack on the king's square. Where pieces stand in the
        // way, the helper calls mark the teammate among them as pinned instead.
        foreach (ChessBase chessEnemy in chessEnemies)
        {
            switch (chessEnemy.type)
            {
                // Kings on one file with nothing between them count as a check, and a single piece
                // between goes to the pin test. Kings on different files are ignored.
                case ChessType.KING:
                    {
                        if (chessEnemy.itemNow.x == itemNow.x)
                        {
                            List<TableItem> res;
                            List<TableItem> items = GamePlayManager.Instance.GetAllItemVertical(itemNow.x, itemNow.y, chessEnemy.itemNow.y, out res);
                            if (items.Count == 0)
                            {
                                chessAttacking.Add(chessEnemy);
                            }
                            else
                            {
                                CheckTeammateLockHorizontal(items, chessEnemy);
                            }
                        }
                    }
                    break;
                // An orthogonally adjacent soldier checks depending on its side. With the king in
                // rows below 5, e.g. at (4,1), a soldier at (4,2) or (3,1) checks but one at (4,0)
                // does not. Above row 4 the rule is mirrored.
                case ChessType.SOLDIER:
                    {
                        int x = Mathf.Abs(chessEnemy.itemNow.x - itemNow.x);
                        int y = Mathf.Abs(chessEnemy.itemNow.y - itemNow.y);
                        if ((x == 1 && y == 0) || (x == 0 && y == 1))
                        {
                            if (itemNow.y < 5 && chessEnemy.itemNow.y >= itemNow.y)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                            else if (itemNow.y > 4 && chessEnemy.itemNow.y <= itemNow.y)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                        }
                    }
                    break;
                // A guard checks from one diagonal step away, and only its own square answers it.
                case ChessType.GUARD:
                    {
                        int x = Mathf.Abs(chessEnemy.itemNow.x - itemNow.x);
                        int y = Mathf.Abs(chessEnemy.itemNow.y - itemNow.y);
                        if (x == 1 && y == 1)
                        {
                            chessAttacking.Add(chessEnemy);
                            itemBlocks.Add(chessEnemy.itemNow);
                        }
                    }
                    break;
                // A rook on the same file or rank checks when the scan between them reports no
                // pieces. One piece between is handled as a pin, which locks that teammate against
                // leaving the line.
                case ChessType.ROOK:
                    {
                        if (chessEnemy.itemNow.x == itemNow.x)
                        {
                            List<TableItem> res;
                            List<TableItem> items = GamePlayManager.Instance.GetAllItemVertical(itemNow.x, itemNow.y, chessEnemy.itemNow.y, out res);
                            if (items.Count == 0)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.AddRange(res);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                            else
                            {
                                CheckTeammateLockHorizontal(items, chessEnemy);
                            }
                        }
                        if (chessEnemy.itemNow.y == itemNow.y)
                        {
                            List<TableItem> res;
                            List<TableItem> items = GamePlayManager.Instance.GetAllItemHorizontal(itemNow.y, itemNow.x, chessEnemy.itemNow.x, out res);
                            if (items.Count == 0)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.AddRange(res);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                            else
                            {
                                CheckTeammateLockVertical(items, chessEnemy);
                            }
                        }
                    }
                    break;
                // A bishop two diagonal steps away attacks through the midpoint. E.g. king (4,0)
                // and bishop (2,2) give newX = 4 + (-2)/2 = 3 and newY = 0 + 2/2 = 1, so (3,1) is
                // tested. Any piece there stops the check, and a teammate there is fully locked.
                case ChessType.BISHOP:
                    {
                        int x = Mathf.Abs(chessEnemy.itemNow.x - itemNow.x);
                        int y = Mathf.Abs(chessEnemy.itemNow.y - itemNow.y);
                        if (x == 2 && y == 2)
                        {
                            int newX = itemNow.x + (chessEnemy.itemNow.x - itemNow.x) / 2;
                            int newY = itemNow.y + (chessEnemy.itemNow.y - itemNow.y) / 2;
                            bool isBlock = CheckTeammateLockAll(newX, newY, chessEnemy);
                            if (isBlock == false)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                        }
                    }
                    break;
                // A knight's leg is the square next to the knight along its two-step direction.
                // E.g. king (4,1) and knight (2,2) give x = 2 and y = 1, so the leg is (4 +
                // (-2)/2, 2) = (3,2), and a piece there stops the check.
                case ChessType.KNIGHT:
                    {
                        int x = Mathf.Abs(chessEnemy.itemNow.x - itemNow.x);
                        int y = Mathf.Abs(chessEnemy.itemNow.y - itemNow.y);
                        if (x == 2 && y == 1)
                        {
                            int newX = itemNow.x + (chessEnemy.itemNow.x - itemNow.x) / 2;
                            int newY = chessEnemy.itemNow.y;
                            if (CheckTeammateLockAll(newX, newY, chessEnemy) == false)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                        }
                        if (x == 1 && y == 2)
                        {
                            int newX = chessEnemy.itemNow.x;
                            int newY = itemNow.y + (chessEnemy.itemNow.y - itemNow.y) / 2;
                            if (CheckTeammateLockAll(newX, newY, chessEnemy) == false)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                        }
                    }
                    break;
                // A cannon checks with exactly one piece between it and the king. With no piece
                // between, its out list goes to itemTeamateNotMoves. The pin helper runs in every
                // case, since a screen or two pieces between also need marking.
                case ChessType.CANNON:
                    {
                        if (chessEnemy.itemNow.x == itemNow.x)
                        {
                            List<TableItem> blocks;
                            List<TableItem> items = GamePlayManager.Instance.GetAllItemVertical(itemNow.x, itemNow.y, chessEnemy.itemNow.y, out blocks);
                            if (items.Count == 1)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.AddRange(blocks);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                            else if (items.Count == 0)
                            {
                                itemTeamateNotMoves.AddRange(blocks);
                            }
                            CheckTeammateLockHorizontal(items, chessEnemy, true);
                        }
                        if (chessEnemy.itemNow.y == itemNow.y)
                        {
                            List<TableItem> blocks;
                            List<TableItem> items = GamePlayManager.Instance.GetAllItemHorizontal(itemNow.y, itemNow.x, chessEnemy.itemNow.x, out blocks);
                            if (items.Count == 1)
                            {
                                chessAttacking.Add(chessEnemy);
                                itemBlocks.AddRange(blocks);
                                itemBlocks.Add(chessEnemy.itemNow);
                            }
                            else if (items.Count == 0)
                            {
                                itemTeamateNotMoves.AddRange(blocks);
                            }
                            CheckTeammateLockVertical(items, chessEnemy, true);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        itemBlocks = itemBlocks.Distinct().ToList();
        itemTeamateNotMoves = itemTeamateNotMoves.Distinct().ToList();
    }

    /// <summary>
    /// Handles pieces between the king and an enemy on the same file. For a rook or king enemy, a
    /// lone teammate between gets lockHorizontal so it cannot step sideways off the file. For a
    /// cannon, a lone teammate is the screen of a check; unless it is a bishop, guard or knight,
    /// whose every move leaves the file, it gets lockVertical so it can only leave sideways. With
    /// two pieces between, each teammate among them gets lockHorizontal, since its leaving would
    /// give the cannon a check. Every marked piece records the enemy through AddDangerous.
    /// </summary>
    private void CheckTeammateLockHorizontal(List<TableItem> items, ChessBase chessEnemy, bool isCannon = false)
    {
        if (isCannon)
        {
            if (items.Count == 1 && items[0].chess.player == player)
            {
                switch (items[0].chess.type)
                {
                    case ChessType.BISHOP:
                    case ChessType.GUARD:
                    case ChessType.KNIGHT:
                        break;
                    default:
                        items[0].chess.lockVertical = true;
                        break;
                }
                items[0].chess.AddDangerous(chessEnemy);
            }
            else if (items.Count == 2)
            {
                foreach (TableItem item in items)
                {
                    if (item.chess.player == player)
                    {
                        item.chess.lockHorizontal = true;
                        item.chess.AddDangerous(chessEnemy);
                    }
                }
            }
        }
        else
        {
            if (items.Count == 1 && items[0].chess.player == player)
            {
                items[0].chess.lockHorizontal = true;
                items[0].chess.AddDangerous(chessEnemy);
            }
        }
    }

    /// <summary>
    /// Mirror of the file case for pieces on the same rank. lockVertical and lockHorizontal swap
    /// roles, so a pinned piece keeps to the rank and a cannon's lone screen may only leave
    /// vertically.
    /// </summary>
    private void CheckTeammateLockVertical(List<TableItem> items, ChessBase chessEnemy, bool isCannon = false)
    {
        if (isCannon)
        {
            if (items.Count == 1 && items[0].chess.player == player)
            {
                switch (items[0].chess.type)
                {
                    case ChessType.BISHOP:
                    case ChessType.GUARD:
                    case ChessType.KNIGHT:
                        break;
                    default:
                        items[0].chess.lockHorizontal = true;
                        break;
                }
                items[0].chess.AddDangerous(chessEnemy);
            }
            else if (items.Count == 2)
            {
                foreach (TableItem item in items)
                {
                    if (item.chess.player == player)
                    {
                        item.chess.lockVertical = true;
                        item.chess.AddDangerous(chessEnemy);
                    }
                }
            }
        }
        else
        {
            if (items.Count == 1 && items[0].chess.player == player)
            {
                items[0].chess.lockVertical = true;
                items[0].chess.AddDangerous(chessEnemy);
            }
        }
    }

    /// <summary>
    /// Tests a bishop's eye or a knight's leg square. An occupied square blocks the attack and
    /// returns true; a teammate there gets both locks, because any move would open the attack. An
    /// empty square is added to itemBlocks as a place to interpose and returns false. A square off
    /// the table also returns false.
    /// </summary>
    private bool CheckTeammateLockAll(int x, int y, ChessBase chessEnemy)
    {
        TableItem item = GamePlayManager.Instance.GetTableItem(x, y);
        if (item != null)
        {
            if (item.HasChess())
            {
                if (item.chess.player == player)
                {
                    item.chess.lockVertical = true;
                    item.chess.lockHorizontal = true;
                    item.chess.AddDangerous(chessEnemy);
                }
                return true;
            }
            else
            {
                itemBlocks.Add(item);
            }
        }
        return false;
    }

    /// <summary>
    /// True only for an existing square holding a piece of either side.
    /// </summary>
    private bool CheckBlock(int x, int y)
    {
        TableItem item = GamePlayManager.Instance.GetTableItem(x, y);
        if (item != null)
        {
            if (item.HasChess())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replays each live enemy's attack as if the king stood on the target square. The enemy
    /// standing on the target is skipped, because moving there captures it. The king's current
    /// square is removed from each line scan, because the king will vacate it. E.g. king (4,1)
    /// steps to (4,0) with a rook at (4,9) and nothing else on the file: the scan between (4,0) and
    /// (4,9) holds only (4,1), which is removed, leaving zero pieces, so the step is refused.
    /// </summary>
    private bool CheckCanMove(TableItem item)
    {
        List<TableItem> res;
        foreach (ChessBase chessEnemy in chessEnemies)
        {
            if (chessEnemy.isLive && chessEnemy.itemNow != item)
            {
                switch (chessEnemy.type)
                {
                    case ChessType.KING:
                        {
                            if (chessEnemy.itemNow.x == item.x)
                            {
                                List<TableItem> items = GamePlayManager.Instance.GetAllItemVertical(item.x, item.y, chessEnemy.itemNow.y, out res);
                                items.Remove(itemNow);
                                if (items.Count == 0)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    // Same soldier rule as in LoadTeammateLock, evaluated from the target square.
                    case ChessType.SOLDIER:
                        {
                            int x = Mathf.Abs(chessEnemy.itemNow.x - item.x);
                            int y = Mathf.Abs(chessEnemy.itemNow.y - item.y);
                            if ((x == 1 && y == 0) || (x == 0 && y == 1))
                            {
                                if (item.y < 5 && chessEnemy.itemNow.y >= item.y)
                                {
                                    return false;
                                }
                                else if (item.y > 4 && chessEnemy.itemNow.y <= item.y)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ChessType.GUARD:
                        {
                            int x = Mathf.Abs(chessEnemy.itemNow.x - item.x);
                            int y = Mathf.Abs(chessEnemy.itemNow.y - item.y);
                            if (x == 1 && y == 1)
                            {
                                return false;
                            }
                        }
                        break;
                    case ChessType.ROOK:
                        {
                            if (chessEnemy.itemNow.x == item.x)
                            {
                                List<TableItem> items = GamePlayManager.Instance.GetAllItemVertical(item.x, item.y, chessEnemy.itemNow.y, out res);
                                items.Remove(itemNow);
                                if (items.Count == 0)
                                {
                                    return false;
                                }
                            }
                            if (chessEnemy.itemNow.y == item.y)
                            {
                                List<TableItem> items = GamePlayManager.Instance.GetAllItemHorizontal(item.y, item.x, chessEnemy.itemNow.x, out res);
                                items.Remove(itemNow);
                                if (items.Count == 0)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ChessType.BISHOP:
                        {
                            int x = Mathf.Abs(chessEnemy.itemNow.x - item.x);
                            int y = Mathf.Abs(chessEnemy.itemNow.y - item.y);
                            if (x == 2 && y == 2)
                            {
                                int newX = item.x + (chessEnemy.itemNow.x - item.x) / 2;
                                int newY = item.y + (chessEnemy.itemNow.y - item.y) / 2;
                                bool isBlock = CheckBlock(newX, newY);
                                if (isBlock == false)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    case ChessType.KNIGHT:
                        {
                            int x = Mathf.Abs(chessEnemy.itemNow.x - item.x);
                            int y = Mathf.Abs(chessEnemy.itemNow.y - item.y);
                            if (x == 2 && y == 1)
                            {
                                int newX = item.x + (chessEnemy.itemNow.x - item.x) / 2;
                                int newY = chessEnemy.itemNow.y;
                                if (CheckBlock(newX, newY) == false)
                                {
                                    return false;
                                }
                            }
                            if (x == 1 && y == 2)
                            {
                                int newX = chessEnemy.itemNow.x;
                                int newY = item.y + (chessEnemy.itemNow.y - item.y) / 2;
                                if (CheckBlock(newX, newY) == false)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    // After the king's own square is removed, exactly one remaining piece between
                    // them means the cannon attacks the target.
                    case ChessType.CANNON:
                        {
                            if (chessEnemy.itemNow.x == item.x)
                            {
                                List<TableItem> items = GamePlayManager.Instance.GetAllItemVertical(item.x, item.y, chessEnemy.itemNow.y, out res);
                                items.Remove(itemNow);
                                if (items.Count == 1)
                                {
                                    return false;
                                }
                            }
                            if (chessEnemy.itemNow.y == item.y)
                            {
                                List<TableItem> items = GamePlayManager.Instance.GetAllItemHorizontal(item.y, item.x, chessEnemy.itemNow.x, out res);
                                items.Remove(itemNow);
                                if (items.Count == 1)
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        return true;
    }
    #endregion
}
