/*
 * Sets the width of `rectContain` from the notify controller's rect size when the component
 * starts. The other lifecycle methods are empty.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using System.Collections;
public class GameAnalysisManager : MonoBehaviour {

	[Space(20)]
	[Header("===========================================================")]
	public RectTransform rectContain;
  [Space(20)]

	private IEnumerator ieScrollBottom;


  public void OnEnable () {
	
	}

  public void OnDestroy () {
  }

	public void OnDisable () {

	}

  // Use this for initialization
  public void Start() {
	  Vector2 rectSize = VKNotifyController.Instance.GetRectSize();
      // A zero size is skipped, so the container keeps its width. Otherwise it becomes the notify
      // width minus 4, and the height is kept.
      if (rectSize != Vector2.zero) {
        rectContain.sizeDelta = new Vector2(rectSize.x - 4, rectContain.sizeDelta.y);
      }
  }
}
