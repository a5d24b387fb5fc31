/*
 * Builds a knight's moves. For each of the four orthogonal legs that is on the table and empty,
 * the two squares beyond it are added as moves or captures. The result is then narrowed by the
 * king's itemTeamateNotMoves and, unless a single cannon is the dangerous piece, by itemBlocks.
 */
using System.Linq;
using UnityEngine;

public class ChessKnight : ChessBase
{
    public override void LoadTableItem()
    {
        base.LoadTableItem();
        // Every knight move changes both row and column, so a lock on either axis removes all
        // moves.
        if (lockVertical == false && lockHorizontal == false)
        {
            LoadTableItem(0, 1);
            LoadTableItem(0, -1);
            LoadTableItem(1, 0);
            LoadTableItem(-1, 0);
        }
        if (king.itemTeamateNotMoves.Count > 0)
        {
            itemCanMoves = itemCanMoves.Except(king.itemTeamateNotMoves).ToList();
        }
        // With a cannon as the sole dangerous piece, the itemBlocks narrowing is skipped, so the
        // knight may step off that cannon's line.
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
    /// x and y are the leg step. E.g. from (4,4) with (0,1), the leg is (4,5), forward is (4-1,
    /// 4+2) = (3,6) and backward is (4+1, 4+2) = (5,6); with (1,0), the leg is (5,4) and the
    /// targets are (6,3) and (6,5). Both targets depend on the leg being empty, and off-table
    /// targets are skipped.
    /// </summary>
    public void LoadTableItem(int x, int y)
    {
        TableItem itemBlock = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
        TableItem itemForward = GamePlayManager.Instance.GetTableItem(itemNow.x + (x == 0 ? -1 : x * 2), itemNow.y + (y == 0 ? -1 : y * 2));
        TableItem itemBackwaard = GamePlayManager.Instance.GetTableItem(itemNow.x + (x == 0 ? 1 : x * 2), itemNow.y + (y == 0 ? 1 : y * 2));
        if (itemBlock != null)
        {
            if (itemForward != null || itemBackwaard != null)
            {
                if (itemBlock.HasChess() == false)
                {
                    if (itemForward != null)
                    {
                        if (itemForward.HasChess())
                        {
                            if (itemForward.HasEnemy(player))
                            {
                                itemCanMoves.Add(itemForward);
                                itemAttacks.Add(itemForward);
                            }
                        }
                        else
                        {
                            itemCanMoves.Add(itemForward);
                        }
                    }
                    if (itemBackwaard != null)
                    {
                        if (itemBackwaard.HasChess())
                        {
                            if (itemBackwaard.HasEnemy(player))
                            {
                                itemCanMoves.Add(itemBackwaard);
                                itemAttacks.Add(itemBackwaard);
                            }
                        }
                        else
                        {
                            itemCanMoves.Add(itemBackwaard);
                        }
                    }
                }
            }
        }
    }

    public void ClearFromAnim()
    {
        Clear();
    }
}
