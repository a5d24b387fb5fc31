using System.Collections.Generic;
using UnityEngine;

/// <summary>The fonts of the languages the game's own fonts lack (Chinese), loaded from the "assetfont" bundle.</summary>
public class AssetFont : MonoBehaviour
{
    public List<Font> fonts;
}
