using System.Linq;

public class ChessBishop : ChessBase
{
	public override void LoadTableItem()
	{
		base.LoadTableItem();
		if (!lockVertical && !lockHorizontal)
		{
			LoadTableItem(1, 1);
			LoadTableItem(-1, 1);
			LoadTableItem(1, -1);
			LoadTableItem(-1, -1);
		}
		if (king.itemTeamateNotMoves.Count > 0)
		{
			itemCanMoves = itemCanMoves.Except(king.itemTeamateNotMoves).ToList();
		}
		if (chessDangerous.Count != 1 || chessDangerous[0].type != ChessType.CANNON)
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
		TableItem tableItem = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
		TableItem tableItem2 = GamePlayManager.Instance.GetTableItem(itemNow.x + x * 2, itemNow.y + y * 2);
		if (GamePlayManager.gameType == GamePlayType.CO_NGUA && IsQuaSong(itemNow.y + y * 2))
		{
			tableItem2 = null;
		}
		if (tableItem2 == null || tableItem.HasChess())
		{
			return;
		}
		if (tableItem2.HasChess())
		{
			if (tableItem2.HasEnemy(player))
			{
				itemCanMoves.Add(tableItem2);
				itemAttacks.Add(tableItem2);
			}
		}
		else
		{
			itemCanMoves.Add(tableItem2);
		}
	}

	public void ClearFromAnim()
	{
		Clear();
	}
}
