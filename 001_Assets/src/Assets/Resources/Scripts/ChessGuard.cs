/*
 * Builds the move and capture squares of a guard: one diagonal step in each direction, dropped
 * entirely while the piece carries any lock. The result is then narrowed by the king's
 * itemTeamateNotMoves and itemBlocks lists, which, like the lock flags, come from the king's
 * LoadTeammateLock.
 */
using System.Linq;
using UnityEngine;

public class ChessGuard : ChessBase
{
    public override void LoadTableItem()
    {
        base.LoadTableItem();
        // A lock on either axis blocks every diagonal step, since each one changes both row and
        // column.
        if (lockVertical == false && lockHorizontal == false)
        {
            LoadTableItem(1, 1);
            LoadTableItem(1, -1);
            LoadTableItem(-1, -1);
            LoadTableItem(-1, 1);
        }
        if (king.itemTeamateNotMoves.Count > 0)
        {
            itemCanMoves = itemCanMoves.Except(king.itemTeamateNotMoves).ToList();
        }
        // With exactly one dangerous piece, the itemBlocks narrowing is skipped. A bishop pinning
        // through this guard sits one diagonal step away, so its offset is tried as a capture.
        if (chessDangerous.Count == 1)
        {
            if (chessDangerous[0].type != ChessType.CANNON)
            {
                if (chessDangerous[0].type == ChessType.BISHOP)
                {
                    LoadTableItem(chessDangerous[0].itemNow.x - itemNow.x, chessDangerous[0].itemNow.y - itemNow.y);
                }
            }
        }
        else
        {
            if (king.itemBlocks.Count > 0)
            {
                itemCanMoves = itemCanMoves.Intersect(king.itemBlocks).ToList();
                itemAttacks = itemAttacks.Intersect(itemCanMoves).ToList();
            }
        }
        Unlock();
    }

    public void LoadTableItem(int x, int y)
    {
        // Under CO_NGUA, or when isUp is set, targets failing IsMyHome are dropped.
        if (GamePlayManager.gameType == GamePlayType.CO_NGUA || isUp)
        {
            if (IsMyHome(itemNow.x + x, itemNow.y + y) == false)
            {
                return;
            }
        }
        TableItem item = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
        if (item != null)
        {
            if (item.HasChess())
            {
                if (item.HasEnemy(player))
                {
                    itemCanMoves.Add(item);
                    itemAttacks.Add(item);
                }
            }
            else
            {
                itemCanMoves.Add(item);
            }
        }
    }

    public void ClearFromAnim()
    {
        Clear();
    }
}
