using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VKSdk.UI
{
    /// <summary>A UI line drawn through points (a chart line).</summary>
    public class VKLineRenderer : MaskableGraphic
    {
        public List<Vector2> points = new List<Vector2>();

        public void CreateLine(List<Vector2> dots)
        {
            points = new List<Vector2>(dots);
            SetVerticesDirty();
        }
    }
}
