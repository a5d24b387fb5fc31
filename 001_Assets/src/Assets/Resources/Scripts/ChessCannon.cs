using System.Linq;

public class ChessCannon : ChessBase
{
	[UnityEngine.HideInInspector]
	public TableItem itemBridgeToKing;

	public override void LoadTableItem()
	{
		base.LoadTableItem();
		bool flag = !lockVertical;
		bool flag2 = !lockVertical;
		bool flag3 = !lockHorizontal;
		bool flag4 = !lockHorizontal;
		int num = 1;
		while (flag | flag2 | flag3 | flag4)
		{
			if (flag)
			{
				flag = !LoadTableItem(0, num);
			}
			if (flag2)
			{
				flag2 = !LoadTableItem(0, -num);
			}
			if (flag3)
			{
				flag3 = !LoadTableItem(-num, 0);
			}
			if (flag4)
			{
				flag4 = !LoadTableItem(num, 0);
			}
			num++;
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
			UnityEngine.Vector2Int vector2Int = new UnityEngine.Vector2Int(itemNow.x, itemNow.y);
			UnityEngine.Vector2Int vector2Int2 = new UnityEngine.Vector2Int(chessDangerous[0].itemNow.x, chessDangerous[0].itemNow.y);
			UnityEngine.Vector2Int vector2Int3 = new UnityEngine.Vector2Int(chessDangerous[1].itemNow.x, chessDangerous[1].itemNow.y);
			ChessBase chessBase = ((UnityEngine.Vector2Int.Distance(vector2Int, vector2Int2) < UnityEngine.Vector2Int.Distance(vector2Int, vector2Int3)) ? chessDangerous[0] : chessDangerous[1]);
			int x2 = chessBase.itemNow.x - itemNow.x;
			int y2 = chessBase.itemNow.y - itemNow.y;
			LoadTableItem(x2, y2);
		}
		Unlock();
	}

	public bool LoadTableItem(int x, int y)
	{
		TableItem tableItem = GamePlayManager.Instance.GetTableItem(itemNow.x + x, itemNow.y + y);
		if (tableItem != null)
		{
			bool num = tableItem.HasChess();
			if (num)
			{
				int num2 = tableItem.x;
				int num3 = tableItem.y;
				int num4 = 1;
				while (true)
				{
					num2 = ((x == 0) ? tableItem.x : (tableItem.x + x / UnityEngine.Mathf.Abs(x) * num4));
					num3 = ((y == 0) ? tableItem.y : (tableItem.y + y / UnityEngine.Mathf.Abs(y) * num4));
					TableItem tableItem2 = GamePlayManager.Instance.GetTableItem(num2, num3);
					if (!(tableItem2 != null))
					{
						break;
					}
					if (tableItem2.HasChess())
					{
						if (tableItem2.HasEnemy(player))
						{
							itemCanMoves.Add(tableItem2);
							itemAttacks.Add(tableItem2);
						}
						break;
					}
					num4++;
				}
			}
			else
			{
				itemCanMoves.Add(tableItem);
			}
			return num;
		}
		return true;
	}

	public void ClearFromAnim()
	{
		Clear();
	}
}
