/*
 * Builds a rook's moves by walking four rays outward one step per round until each hits a piece or
 * the table edge; lock flags close the rays along the locked axis. A locked rook may still capture
 * its single dangerous piece when that piece stands on the rook's row or column with empty squares
 * between. The result is then narrowed by the king's itemTeamateNotMoves and, except against a
 * lone cannon, by itemBlocks.
 */
using System.Linq;
using UnityEngine;

public class ChessRook : ChessBase
{
    public override void LoadTableItem()
    {
        base.LoadTableItem();
        // lockVertical closes the up and down rays and lockHorizontal the left and right ones; a
        // rook with both set walks no rays.
        bool hasItemTop = lockVertical == false;
        bool hasItemBottom = lockVertical == false;
        bool hasItemLeft = lockHorizontal == false;
        bool hasItemRight = lockHorizontal == false;
        int step = 1;
        while (hasItemTop || hasItemBottom || hasItemLeft || hasItemRight)
        {
            if (hasItemTop)
            {
                hasItemTop = !LoadTableItem(0, step);
            }
            if (hasItemBottom)
            {
                hasItemBottom = !LoadTableItem(0, -step);
            }
            if (hasItemLeft)
            {
                hasItemLeft = !LoadTableItem(-step, 0);
            }
            if (hasItemRight)
            {
                hasItemRight = !LoadTableItem(step, 0);
            }
            step++;
        }
        // Restores the capture of a sole dangerous piece on the rook's line that the locked rays
        // missed. E.g. a rook fully locked as a knight's leg at (3,2), with the knight at (2,2),
        // shares its row with no squares between, so (2,2) is added.
        if (chessDangerous.Count == 1)
        {
            if ((chessDangerous[0].itemNow.x == itemNow.x ||
                chessDangerous[0].itemNow.y == itemNow.y) &&
                IsPathClear(chessDangerous[0].itemNow) &&
                !itemCanMoves.Contains(chessDangerous[0].itemNow))
            {
                itemCanMoves.Add(chessDangerous[0].itemNow);
                itemAttacks.Add(chessDangerous[0].itemNow);
            }
        }
        if (king.itemTeamateNotMoves.Count > 0)
        {
            itemCanMoves = itemCanMoves.Except(king.itemTeamateNotMoves).ToList();
        }
        if (chessDangerous.Count == 1 && chessDangerous[0].type == ChessType.CANNON)
        {
            // Bi an trong cung line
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

    /// <summary>
    /// Returns true when the ray must stop: on any piece, after adding it if it is an enemy, or
    /// past the table edge.
    /// </summary>
    public bool LoadTableItem(int x, int y)
    {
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
                return true;
            }
            else
            {
                itemCanMoves.Add(item);
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    public void ClearFromAnim()
    {
        Clear();
    }

    /// <summary>
    /// Steps one square at a time by the signs of the offsets, excluding both ends; the caller only
    /// passes a target on the same row or column.
    /// </summary>
    private bool IsPathClear(TableItem target)
    {
        int dx = System.Math.Sign(target.x - itemNow.x);
        int dy = System.Math.Sign(target.y - itemNow.y);
        int cx = itemNow.x + dx;
        int cy = itemNow.y + dy;
        while (cx != target.x || cy != target.y)
        {
            TableItem item = GamePlayManager.Instance.GetTableItem(cx, cy);
            if (item == null || item.HasChess())
            {
                return false;
            }
            cx += dx;
            cy += dy;
        }
        return true;
    }
}
