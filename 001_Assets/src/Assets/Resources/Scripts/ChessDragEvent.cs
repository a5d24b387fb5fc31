using System.Linq;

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
