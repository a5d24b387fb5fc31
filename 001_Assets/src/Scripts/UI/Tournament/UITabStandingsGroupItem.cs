/*
 * Group header row that writes the given name into its text and shows itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabStandingsGroupItem : MonoBehaviour
{
	public Text txtName;

	public void LoadItem(string groupName)
	{
		this.txtName.text = groupName;

		gameObject.SetActive (true);
	}
}
