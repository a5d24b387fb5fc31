using System.Linq;

public class ChessBase : UnityEngine.MonoBehaviour
{
	public UnityEngine.UI.Image imgIcon;

	public UnityEngine.UI.Image imgText;

	public UnityEngine.Animator animator;

	public UnityEngine.GameObject goShadow1;

	public UnityEngine.GameObject goShadow2;

	public ChessType type;

	public ChessPlayer player;

	[UnityEngine.HideInInspector]
	public ChessKing king;

	[UnityEngine.HideInInspector]
	public TableItem itemNow;

	[UnityEngine.HideInInspector]
	public TableItem itemLast;

	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<TableItem> itemCanMoves;

	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<TableItem> itemAttacks;

	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<ChessBase> chessDangerous;

	[UnityEngine.HideInInspector]
	public UnityEngine.Sprite sprNone;

	[UnityEngine.HideInInspector]
	public UnityEngine.Sprite sprText;

	[UnityEngine.HideInInspector]
	public int currentTurn;

	[UnityEngine.HideInInspector]
	public bool isLive;

	[UnityEngine.HideInInspector]
	public bool isUp;

	[UnityEngine.HideInInspector]
	public bool lockVertical;

	[UnityEngine.HideInInspector]
	public bool lockHorizontal;

	[UnityEngine.HideInInspector]
	public ChessDragEvent dragEvent;

	[UnityEngine.HideInInspector]
	public bool isMoving;

	[UnityEngine.HideInInspector]
	public bool isGray;

	private UnityEngine.Transform realParent;

	public static UnityEngine.Color gray = new UnityEngine.Color(0.7f, 0.7f, 0.7f, 1f);

	private void Awake()
	{
		realParent = base.transform.parent;
		base.gameObject.SetActive(value: false);
	}

	public void Init()
	{
		isLive = false;
	}

	public void LoadChess(UnityEngine.Sprite sprNone, UnityEngine.Sprite sprText, UnityEngine.Vector3 posText)
	{
		this.sprNone = sprNone;
		this.sprText = sprText;
		imgIcon.sprite = sprNone;
		imgIcon.SetNativeSize();
		if (imgText != null)
		{
			imgText.sprite = sprText;
			imgText.SetNativeSize();
			imgText.transform.localPosition = posText;
		}
		isUp = false;
	}

	public void LoadChessUp(UnityEngine.Sprite sprNone)
	{
		this.sprNone = sprNone;
		imgIcon.sprite = sprNone;
		imgIcon.SetNativeSize();
		isUp = true;
	}

	public void StartChess()
	{
		ResetAll();
		base.gameObject.SetActive(value: true);
		isLive = true;
	}

	public void SetGrayChess(bool isGray)
	{
		this.isGray = isGray;
		imgIcon.color = ((!isGray) ? UnityEngine.Color.white : gray);
		if (imgText != null)
		{
			imgText.color = ((!isGray) ? UnityEngine.Color.white : gray);
		}
	}

	public void ChangeParent()
	{
		base.gameObject.SetActive(value: true);
	}

	public void AddDangerous(ChessBase enemy)
	{
		chessDangerous.Add(enemy);
	}

	public void LoadChessAction()
	{
		if (isLive && currentTurn != GamePlayManager.currentTurn)
		{
			currentTurn = GamePlayManager.currentTurn;
			LoadTableItem();
		}
	}

	public virtual void LoadTableItem()
	{
		ClearListItem();
	}

	public void ClearListItem()
	{
		itemCanMoves.Clear();
		itemAttacks.Clear();
	}

	public void Unlock()
	{
		chessDangerous.Clear();
		lockVertical = false;
		lockHorizontal = false;
	}

	public void Die()
	{
		isLive = false;
	}

	public void Revival()
	{
		isLive = true;
		base.gameObject.SetActive(value: true);
	}

	public void ResetAll()
	{
		base.transform.localScale = UnityEngine.Vector3.one;
		SetGrayChess(isGray: false);
		ClearListItem();
		Unlock();
	}

	public void ClearLastMove()
	{
		itemLast = null;
	}

	public void ClearCurentTurn()
	{
		currentTurn = 0;
		ClearListItem();
	}

	public virtual void Clear(bool keepDrag = false)
	{
		currentTurn = 0;
		StopMove();
		Unlock();
		ClearListItem();
		if (!keepDrag)
		{
			RemoveDragEvent();
		}
		itemNow = null;
		itemLast = null;
		base.transform.SetParent(realParent);
		base.gameObject.SetActive(value: false);
		base.transform.localPosition = UnityEngine.Vector3.zero;
		base.transform.localScale = UnityEngine.Vector3.one;
		isLive = false;
	}

	public void ShowCanMove()
	{
		LoadChessAction();
		itemNow.ShowSelected();
		itemCanMoves.ForEach(delegate(TableItem a)
		{
			a.ShowCanMove();
		});
		itemAttacks.ForEach(delegate(TableItem a)
		{
			a.ShowCanAttack();
		});
	}

	public void ShowLastMove()
	{
		if (itemNow != null)
		{
			itemNow.ShowLastMove();
		}
		if (itemLast != null)
		{
			itemLast.ShowLastMove();
		}
	}

	public void HideAllSugget()
	{
		if (itemNow != null)
		{
			itemNow.HideEffect();
		}
		if (itemLast != null)
		{
			itemLast.HideEffect();
		}
		itemCanMoves.ForEach(delegate(TableItem a)
		{
			a.HideEffect();
		});
		itemAttacks.ForEach(delegate(TableItem a)
		{
			a.HideEffect();
		});
	}

	public void PlayIdle()
	{
		animator.SetTrigger("Idle");
	}

	public void PlayHide()
	{
		isLive = false;
		itemNow = null;
		animator.SetTrigger("Hide");
	}

	public void PlaySelected()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
		animator.SetTrigger("Selected");
	}

	public void PlayUnSelected()
	{
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Selected"))
		{
			animator.SetTrigger("UnSelected");
			base.transform.SetParent(itemNow.transform);
		}
	}

	public void PlayMove()
	{
		VKSdk.VKAudioController.Instance.PlaySound("move_slide", false);
		animator.SetTrigger("Move");
	}

	public void PlayEndMove()
	{
		VKSdk.VKAudioController.Instance.PlaySound("move_place", false);
		animator.SetTrigger("EndMove");
	}

	public void Move(TableItem item, System.Action callback)
	{
		HideAllSugget();
		float num = UnityEngine.Vector3.Distance(item.transform.localPosition, itemNow.transform.localPosition);
		float num2 = 0.18f + 0.00015463917f * num;
		itemNow.Clear();
		itemNow.ShowLastMove();
		itemLast = itemNow;
		itemNow = item;
		GamePlayManager.Instance.SetParentMove(base.transform);
		PlayMove();
		isMoving = true;
		LeanTween.delayedCall(base.gameObject, num2 - 0.04f, (System.Action)delegate
		{
			PlayEndMove();
		});
		LeanTween.delayedCall(base.gameObject, num2 + 0.15f, (System.Action)delegate
		{
			base.transform.SetParent(item.transform);
		});
		LeanTween.moveLocal(base.gameObject, item.transform.localPosition, num2).setOnComplete((System.Action)delegate
		{
			isMoving = false;
			base.transform.SetParent(item.transform);
			base.transform.localPosition = UnityEngine.Vector3.zero;
			GamePlayManager.Instance.SetParentMove(base.transform);
			ShowLastMove();
			callback();
		});
	}

	public void Undo(bool hasEffect)
	{
		StopMove();
		itemNow.Clear();
		if (itemNow.chessLast != null)
		{
			itemNow.chessLast.Revival();
			itemNow.AddChessNormal(itemNow.chessLast);
		}
		itemNow = itemLast;
		itemLast = null;
		itemNow.Clear();
		if (hasEffect)
		{
			itemNow.chess = this;
			itemNow.chessLast = null;
			GamePlayManager.Instance.SetParentMove(base.transform);
			PlayMove();
			LeanTween.delayedCall(base.gameObject, 0.08f, (System.Action)delegate
			{
				PlayEndMove();
			});
			LeanTween.moveLocal(base.gameObject, itemNow.transform.localPosition, 0.04f).setOnComplete((System.Action)delegate
			{
				base.transform.SetParent(itemNow.transform);
				base.transform.localPosition = UnityEngine.Vector3.zero;
			});
		}
		else
		{
			itemNow.AddChessNormal(this);
		}
	}

	public void StopMove(bool callComplete = false)
	{
		if (isMoving)
		{
			LeanTween.cancel(base.gameObject, callComplete);
			isMoving = false;
		}
	}

	public void HideText()
	{
		if (imgText != null)
		{
			imgText.gameObject.SetActive(value: false);
		}
	}

	public void ShowText()
	{
		if (imgText != null)
		{
			imgText.gameObject.SetActive(value: true);
		}
	}

	public void AddDragEvent()
	{
		dragEvent = base.gameObject.AddComponent<ChessDragEvent>();
		dragEvent.Init(this);
	}

	public void RemoveDragEvent()
	{
		if (dragEvent != null)
		{
			dragEvent.RemoveComponent();
			UnityEngine.Object.Destroy(dragEvent);
		}
	}

	public bool IsQuaSong(int y)
	{
		if (player != GamePlayManager.myPlayer)
		{
			return y < 5;
		}
		return y > 4;
	}

	public bool IsMyHome(int x, int y)
	{
		if (player != GamePlayManager.myPlayer)
		{
			if (y > 6 && x > 2)
			{
				return x < 6;
			}
			return false;
		}
		if (y < 3 && x > 2)
		{
			return x < 6;
		}
		return false;
	}

	public bool IsCanMove(TableItem item)
	{
		return itemCanMoves.Contains(item);
	}

	public bool IsCanAttack(TableItem item)
	{
		return itemAttacks.Contains(item);
	}

	public string GetServerStringType()
	{
		if (isUp)
		{
			return "NONE";
		}
		return GetServerStringType(type);
	}

	public string GetFENStringType()
	{
		if (isUp)
		{
			if (player != 0)
			{
				return "h";
			}
			return "H";
		}
		return GetFENStringType(type, player == ChessPlayer.RED);
	}

	public static string GetServerStringType(ChessType type)
	{
		switch (type)
		{
		case ChessType.BISHOP:
			return "BISHOP";
		case ChessType.CANNON:
			return "CANNON";
		case ChessType.GUARD:
			return "GUARD";
		case ChessType.KING:
			return "KING";
		case ChessType.KNIGHT:
			return "KNIGHT";
		case ChessType.ROOK:
			return "ROOK";
		case ChessType.SOLDIER:
			return "PAWN";
		default:
			return "NONE";
		}
	}

	public static string GetFENStringType(ChessType type, bool isRed)
	{
		switch (type)
		{
		case ChessType.BISHOP:
			if (!isRed)
			{
				return "b";
			}
			return "B";
		case ChessType.CANNON:
			if (!isRed)
			{
				return "c";
			}
			return "C";
		case ChessType.GUARD:
			if (!isRed)
			{
				return "a";
			}
			return "A";
		case ChessType.KING:
			if (!isRed)
			{
				return "k";
			}
			return "K";
		case ChessType.KNIGHT:
			if (!isRed)
			{
				return "n";
			}
			return "N";
		case ChessType.ROOK:
			if (!isRed)
			{
				return "r";
			}
			return "R";
		case ChessType.SOLDIER:
			if (!isRed)
			{
				return "p";
			}
			return "P";
		default:
			return "";
		}
	}

	public static string GetServerStringTypeByFEN(char charFEN)
	{
		return char.ToLower(charFEN) switch
		{
			'b' => "BISHOP", 
			'c' => "CANNON", 
			'a' => "GUARD", 
			'k' => "KING", 
			'n' => "KNIGHT", 
			'r' => "ROOK", 
			'p' => "PAWN", 
			_ => "NONE", 
		};
	}

	public static ChessType GetChessTypeByFEN(char charFEN)
	{
		return charFEN switch
		{
			'b' => ChessType.BISHOP, 
			'B' => ChessType.BISHOP, 
			'c' => ChessType.CANNON, 
			'C' => ChessType.CANNON, 
			'a' => ChessType.GUARD, 
			'A' => ChessType.GUARD, 
			'k' => ChessType.KING, 
			'K' => ChessType.KING, 
			'n' => ChessType.KNIGHT, 
			'N' => ChessType.KNIGHT, 
			'r' => ChessType.ROOK, 
			'R' => ChessType.ROOK, 
			'p' => ChessType.SOLDIER, 
			'P' => ChessType.SOLDIER, 
			_ => ChessType.NONE, 
		};
	}
}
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
		if (!(tableItem2 != null) || tableItem.HasChess())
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
public class ChessBooty : UnityEngine.MonoBehaviour
{
	public ChessType type;

	public ChessPlayer player;

	public bool realIsUp;

	public UnityEngine.UI.Image imgIcon;

	public UnityEngine.UI.Image imgText;

	public UnityEngine.UI.Text txtNumber;

	public UnityEngine.GameObject goNumber;

	[UnityEngine.HideInInspector]
	public int number;

	private UnityEngine.Transform realParent;

	public static UnityEngine.Color gray = new UnityEngine.Color(0.588f, 0.588f, 0.588f, 1f);

	private void Awake()
	{
		realParent = base.transform.parent;
	}

	public void SetBooty(ChessPlayer player, ChessType type, UnityEngine.Sprite sprIcon, UnityEngine.Sprite sprText, UnityEngine.Vector3 posText, bool realIsUp, bool isDown)
	{
		this.type = type;
		this.player = player;
		this.realIsUp = realIsUp;
		number = 1;
		ReloadBooty(sprIcon, sprText, posText);
		goNumber.transform.localPosition = new UnityEngine.Vector3(0f, isDown ? 28f : (-25f), 0f);
		ShowBooty();
		base.gameObject.SetActive(value: true);
	}

	public void ReloadBooty(UnityEngine.Sprite sprIcon, UnityEngine.Sprite sprText, UnityEngine.Vector3 posText)
	{
		imgIcon.sprite = sprIcon;
		imgIcon.SetNativeSize();
		imgIcon.color = ((realIsUp && type != ChessType.NONE) ? gray : UnityEngine.Color.white);
		if (imgText != null)
		{
			imgText.sprite = sprText;
			if (sprText == null)
			{
				imgText.gameObject.SetActive(value: false);
			}
			else
			{
				imgText.gameObject.SetActive(value: true);
				imgText.SetNativeSize();
			}
			imgText.transform.localPosition = posText;
			imgText.color = ((realIsUp && type != ChessType.NONE) ? gray : UnityEngine.Color.white);
		}
	}

	public void AddBooty()
	{
		number++;
		ShowBooty();
	}

	public void ReduceBooty()
	{
		number--;
		ShowBooty();
	}

	public void ShowBooty()
	{
		if (number > 1)
		{
			goNumber.SetActive(value: true);
			txtNumber.text = number.ToString();
		}
		else
		{
			goNumber.SetActive(value: false);
		}
	}

	public void ClearUI()
	{
		try
		{
			base.transform.SetParent(realParent);
			base.transform.localScale = UnityEngine.Vector3.one;
			goNumber.SetActive(value: false);
		}
		catch
		{
		}
	}
}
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
public class ChessDragEvent : UnityEngine.MonoBehaviour
{
	public UnityEngine.EventSystems.EventTrigger trigger;

	public UnityEngine.UI.Image image;

	public UnityEngine.CanvasRenderer render;

	public ChessBase chessBase;

	private UnityEngine.Vector3 offset;

	[UnityEngine.HideInInspector]
	private bool isDraging;

	private void Start()
	{
		image = base.gameObject.AddComponent<UnityEngine.UI.Image>();
		image.color = new UnityEngine.Color(0f, 0f, 0f, 0f);
		render = base.gameObject.GetComponent<UnityEngine.CanvasRenderer>();
		trigger = base.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
		UnityEngine.EventSystems.EventTrigger.Entry entry = new UnityEngine.EventSystems.EventTrigger.Entry();
		entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
		entry.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data)
		{
			OnPointerDown((UnityEngine.EventSystems.PointerEventData)data);
		});
		trigger.triggers.Add(entry);
		UnityEngine.EventSystems.EventTrigger.Entry entry2 = new UnityEngine.EventSystems.EventTrigger.Entry();
		entry2.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
		entry2.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data)
		{
			OnPointerUp((UnityEngine.EventSystems.PointerEventData)data);
		});
		trigger.triggers.Add(entry2);
		UnityEngine.EventSystems.EventTrigger.Entry entry3 = new UnityEngine.EventSystems.EventTrigger.Entry();
		entry3.eventID = UnityEngine.EventSystems.EventTriggerType.Drag;
		entry3.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data)
		{
			OnDrag((UnityEngine.EventSystems.PointerEventData)data);
		});
		trigger.triggers.Add(entry3);
		UnityEngine.EventSystems.EventTrigger.Entry entry4 = new UnityEngine.EventSystems.EventTrigger.Entry();
		entry4.eventID = UnityEngine.EventSystems.EventTriggerType.EndDrag;
		entry4.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data)
		{
			OnEndDrag((UnityEngine.EventSystems.PointerEventData)data);
		});
		trigger.triggers.Add(entry4);
		UnityEngine.EventSystems.EventTrigger.Entry entry5 = new UnityEngine.EventSystems.EventTrigger.Entry();
		entry5.eventID = UnityEngine.EventSystems.EventTriggerType.InitializePotentialDrag;
		entry5.callback.AddListener(delegate(UnityEngine.EventSystems.BaseEventData data)
		{
			OnInitializePotentialDrag((UnityEngine.EventSystems.PointerEventData)data);
		});
		trigger.triggers.Add(entry5);
	}

	public void Init(ChessBase chess)
	{
		chessBase = chess;
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
	{
		VKSdk.VKDebug.Log("OnPointerDown");
		isDraging = false;
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData data)
	{
		VKSdk.VKDebug.Log("OnPointerUp");
		if (!isDraging && chessBase.itemNow != null)
		{
			chessBase.itemNow.AddChessNormal(chessBase);
		}
	}

	public void OnDrag(UnityEngine.EventSystems.PointerEventData data)
	{
		VKSdk.VKDebug.Log("OnDrag");
		if (!isDraging)
		{
			isDraging = true;
		}
		UnityEngine.Vector3 mousePoint = VKSdk.UI.VKLayerController.Instance.GetMousePoint();
		base.transform.position = new UnityEngine.Vector3(mousePoint.x, mousePoint.y, base.transform.position.z) + offset;
		base.transform.localPosition = FixedMove();
	}

	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData data)
	{
		VKSdk.VKDebug.Log("OnEndDrag");
		if (GameLessonManager.Instance != null)
		{
			GameLessonManager.Instance.ChessDragDone(chessBase);
			return;
		}
		TableItem tableItemFromWordPoint = GamePlayManager.Instance.GetTableItemFromWordPoint(base.transform.position);
		chessBase.HideAllSugget();
		if (tableItemFromWordPoint == null)
		{
			TableItem itemNow = chessBase.itemNow;
			chessBase.Clear();
			if (itemNow != null)
			{
				if (chessBase.type == ChessType.NONE)
				{
					itemNow.AddChessNormal(chessBase);
				}
				else
				{
					itemNow.Clear();
				}
			}
		}
		else
		{
			if (GamePlayManager.gameType == GamePlayType.CO_UP)
			{
				chessBase.itemNow.AddChessNormal(chessBase);
				return;
			}
			if (chessBase.itemNow != null)
			{
				if (tableItemFromWordPoint.HasChess())
				{
					chessBase.itemNow.AddChessNormal(tableItemFromWordPoint.chess);
				}
				else
				{
					chessBase.itemNow.Clear();
				}
			}
			tableItemFromWordPoint.AddChessNormal(chessBase);
		}
	}

	public void OnInitializePotentialDrag(UnityEngine.EventSystems.PointerEventData data)
	{
		VKSdk.VKDebug.Log("OnInitializePotentialDrag");
		offset = base.gameObject.transform.position - VKSdk.UI.VKLayerController.Instance.GetMousePoint();
		offset = new UnityEngine.Vector3(offset.x, offset.y, 0f);
		chessBase.PlaySelected();
		GamePlayManager.Instance.SetParentMove(base.transform);
	}

	private UnityEngine.Vector3 FixedMove()
	{
		float x = base.transform.localPosition.x;
		float y = base.transform.localPosition.y;
		return new UnityEngine.Vector3(x, y);
	}

	public void RemoveComponent()
	{
		UnityEngine.Object.Destroy(trigger);
		UnityEngine.Object.Destroy(image);
		UnityEngine.Object.Destroy(render);
	}
}
