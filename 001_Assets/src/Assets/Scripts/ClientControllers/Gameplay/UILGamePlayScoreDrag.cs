/*
 * Turns pointer input on the chart into dot selection. Dragging selects continuously at the
 * pointer's local position, and a press released within 0.2 seconds selects at the position where
 * it was pressed. Pointer positions are converted into this transform's local space before being
 * compared with chart x positions.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using VKSdk.UI;

public class UILGamePlayScoreDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public UILGamePlayScore _uiScore;
    private Vector3 posDown;
    private DateTime timeDown;
    private bool isCallback;

    #region EventTriggers
    public void OnDrag(PointerEventData data)
    {
        if (isCallback)
        {
            return;
        }

        Vector3 pos = transform.InverseTransformPoint(VKLayerController.Instance.GetMousePoint());
        _uiScore.SelectDot(pos);
    }

    public void OnPointerDown(PointerEventData data)
    {
        posDown = transform.InverseTransformPoint(VKLayerController.Instance.GetMousePoint());
        timeDown = DateTime.Now;
        isCallback = false;
    }

    /// <summary>
    /// A quick tap sets isCallback, which also blocks drag selection until the next press resets
    /// it.
    /// </summary>
    public void OnPointerUp(PointerEventData data)
    {
        if (!isCallback)
        {
            TimeSpan ts = DateTime.Now - timeDown;
            if (ts.TotalSeconds < 0.2f)
            {
                isCallback = true;
                _uiScore.SelectDot(posDown);
            }
        }
    }
    #endregion
}
