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
		float distance = UnityEngine.Vector3.Distance(item.transform.localPosition, itemNow.transform.localPosition);
		float moveTime = 0.18f + 0.00015463917f * distance;
		itemNow.Clear();
		itemNow.ShowLastMove();
		itemLast = itemNow;
		itemNow = item;
		GamePlayManager.Instance.SetParentMove(base.transform);
		PlayMove();
		isMoving = true;
		LeanTween.delayedCall(base.gameObject, moveTime - 0.04f, (System.Action)delegate
		{
			PlayEndMove();
		});
		LeanTween.delayedCall(base.gameObject, moveTime + 0.15f, (System.Action)delegate
		{
			base.transform.SetParent(item.transform);
		});
		LeanTween.moveLocal(base.gameObject, item.transform.localPosition, moveTime).setOnComplete((System.Action)delegate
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
