// Stand-in for Unity's AssetBundle: a bundle file here is the plain list of the assets it holds, one name a
// line; LoadAsset gives the prefab of that name through the prefab loader (Resources), or null when the
// bundle does not hold it.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly HashSet<string> names;
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        AssetBundle(string text)
        {
            names = new HashSet<string>(text.Split('\n').Select(a => a.Trim()).Where(a => a.Length > 0));
        }

        /// <summary>The bundle in the file, or null when there is no file or the same bundle is loaded already.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path) || loaded.Any(b => b.name == Path.GetFullPath(path))) return null;
            var bundle = new AssetBundle(File.ReadAllText(path)) { name = Path.GetFullPath(path) };
            loaded.Add(bundle);
            return bundle;
        }

        public bool Contains(string assetName) { return names.Contains(assetName); }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return names.Contains(assetName) ? Resources.Load<T>(assetName) : null;
        }

        public void Unload(bool unloadAllLoadedObjects) { loaded.Remove(this); }
    }
}
