/*
 * Builds the move and attack lists for a piece that steps one square forward and, once IsQuaSong
 * holds for its row, one square sideways. Forward is toward positive y for
 * GamePlayManager.myPlayer and toward negative y otherwise. The per-offset LoadTableItem adds a
 * square that is empty or holds an enemy. LoadAttackDangerous adds a square only when it holds the
 * single piece in chessDangerous. The override then removes the king's itemTeamateNotMoves,
 * intersects with king.itemBlocks unless that lone piece is a cannon, and calls Unlock last.
 */
using UnityEngine;
using System.Linq;

public class ChessSoldier : ChessBase{

    public override void LoadTableItem()
    {
        base.LoadTableItem();
        if (!lockVertical)
        {
            //trường hợp chưa qua sông
            if(player == GamePlayManager.myPlayer)
            {
                LoadTableItem(0, 1);
            }
            else
            {
                LoadTableItem(0, -1);
            }
        }
        if (!lockHorizontal && IsQuaSong(itemNow.y))
        {
            //trường hợp qua sông
            LoadTableItem(1, 0);
            LoadTableItem(-1, 0);
        }

        // With exactly one piece in chessDangerous, only the same forward and sideways offsets are
        // checked for that piece.
        if(chessDangerous.Count == 1)
        {
            //trường hợp tướng bị chiếu tướng
            LoadAttackDangerous(0, player == GamePlayManager.myPlayer ? 1 : -1);
            if (IsQuaSong(itemNow.y))
            {
                LoadAttackDangerous(1, 0);
                LoadAttackDangerous(-1, 0);
            }
        }

        if (king.itemTeamateNotMoves.Count > 0)
        {
            itemCanMoves = itemCanMoves.Except(king.itemTeamateNotMoves).ToList();
        }

        // The || short-circuits, so chessDangerous[0] is read only when Count is exactly 1.
        if (chessDangerous.Count != 1 || chessDangerous[0].type != ChessType.CANNON)
        {
            if (king.itemBlocks.Count > 0)
            {
                //trường hợp tướng có danh sách check, lọc danh sách nước đi hiện có và danh sách check
                itemCanMoves = itemCanMoves.Intersect(king.itemBlocks).ToList();
                // Attacks are cut to the filtered moves, so a capture dropped from itemCanMoves is
                // dropped here too.
                itemAttacks = itemAttacks.Intersect(itemCanMoves).ToList();
            }
        }
        Unlock();
    }

    public void LoadTableItem(int x, int y)
    {
        TableItem item = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
        // A null square is skipped, so offsets that return no square add nothing.
        if (item == null)
        {
            return;
        }
        // A square holding a friendly piece adds neither a move nor an attack.
        if (item.HasChess())
        {
            if (item.HasEnemy(player))
            {
                itemCanMoves.Add(item);
                itemAttacks.Add(item);
                return;
            }
        }
        else
        {
            //nếu item trống, add nước đi
            itemCanMoves.Add(item);
        }
    }

    public void LoadAttackDangerous(int x, int y)
    {
        TableItem item = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
        if (item == null)
        {
            return;
        }
        // Only the exact piece object counts; any other enemy on this square is ignored here.
        if (item.chess == chessDangerous[0])
        {
            itemCanMoves.Add(item);
            itemAttacks.Add(item);
            return;
        }
    }

    public void ClearFromAnim()
    {
        Clear(false);
    }
}
