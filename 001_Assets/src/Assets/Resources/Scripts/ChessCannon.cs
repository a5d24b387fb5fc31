using System.Linq;

public class ChessCannon : ChessBase
{
	[UnityEngine.HideInInspector]
	public TableItem itemBridgeToKing;

	public override void LoadTableItem()
	{
		base.LoadTableItem();
		bool hasItemTop = !lockVertical;
		bool hasItemBottom = !lockVertical;
		bool hasItemLeft = !lockHorizontal;
		bool hasItemRight = !lockHorizontal;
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
		if (chessDangerous.Count == 1 && chessDangerous[0].type == ChessType.CANNON)
		{
			int x = chessDangerous[0].itemNow.x - itemNow.x;
			int y = chessDangerous[0].itemNow.y - itemNow.y;
			LoadTableItem(x, y);
		}
		else if (chessDangerous.Count == 2 && chessDangerous[0].type == ChessType.CANNON && chessDangerous[1].type == ChessType.CANNON)
		{
			UnityEngine.Vector2Int position = new UnityEngine.Vector2Int(itemNow.x, itemNow.y);
			UnityEngine.Vector2Int firstDangerous = new UnityEngine.Vector2Int(chessDangerous[0].itemNow.x, chessDangerous[0].itemNow.y);
			UnityEngine.Vector2Int secondDangerous = new UnityEngine.Vector2Int(chessDangerous[1].itemNow.x, chessDangerous[1].itemNow.y);
			ChessBase nearest = ((UnityEngine.Vector2Int.Distance(position, firstDangerous) < UnityEngine.Vector2Int.Distance(position, secondDangerous)) ? chessDangerous[0] : chessDangerous[1]);
			int x2 = nearest.itemNow.x - itemNow.x;
			int y2 = nearest.itemNow.y - itemNow.y;
			LoadTableItem(x2, y2);
		}
		Unlock();
	}

	public bool LoadTableItem(int x, int y)
	{
		TableItem tableItem = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
		if (tableItem != null)
		{
			bool hasChess = tableItem.HasChess();
			if (hasChess)
			{
				int nextX = tableItem.x;
				int nextY = tableItem.y;
				int distance = 1;
				while (true)
				{
					nextX = ((x == 0) ? tableItem.x : (tableItem.x + x / UnityEngine.Mathf.Abs(x) * distance));
					nextY = ((y == 0) ? tableItem.y : (tableItem.y + y / UnityEngine.Mathf.Abs(y) * distance));
					TableItem nextItem = GamePlayManager.Instance.GetTableItem(nextX, nextY);
					if (nextItem == null)
					{
						break;
					}
					if (nextItem.HasChess())
					{
						if (nextItem.HasEnemy(player))
						{
							itemCanMoves.Add(nextItem);
							itemAttacks.Add(nextItem);
						}
						break;
					}
					distance++;
				}
			}
			else
			{
				itemCanMoves.Add(tableItem);
			}
			return hasChess;
		}
		return true;
	}

	public void ClearFromAnim()
	{
		Clear();
	}
}
