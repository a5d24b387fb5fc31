using System.Linq;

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
