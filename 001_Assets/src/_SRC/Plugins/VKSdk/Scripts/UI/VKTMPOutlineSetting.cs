namespace VKSdk
{
    /// <summary>The outline settings of a TextMesh Pro text's material, kept with the resources that style texts.</summary>
    [System.Serializable]
    public class VKTMPOutlineSetting
    {
    }
}
