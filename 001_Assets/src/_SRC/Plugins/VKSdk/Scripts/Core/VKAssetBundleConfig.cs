using System;

namespace VKSdk
{
    /// <summary>Where the asset bundles are (a bundle at link/platform/name) and their version: a new version
    /// is downloaded again, an old one is read from the device.</summary>
    [Serializable]
    public class VKAssetBundleConfig
    {
        public string link;
        public int version;
    }
}
