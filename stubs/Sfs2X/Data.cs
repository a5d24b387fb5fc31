// Stand-in for SmartFoxServer 2X's C# client (Sfs2X): SFSObject and SFSArray, the typed data that goes between client and server.
using System.Collections.Generic;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        bool GetBool(string key);
        int GetInt(string key);
        long GetLong(string key);
        string GetUtfString(string key);
        ISFSObject GetSFSObject(string key);
    }

    public interface ISFSArray
    {
        int Count { get; }
        ISFSObject GetSFSObject(int index);
    }

    /// <summary>Keys to typed values; a getter of the wrong type or of a missing value type throws, as the real one does.</summary>
    public class SFSObject : ISFSObject
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        private object Get(string key) { return data.TryGetValue(key, out object v) ? v : null; }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public bool GetBool(string key) { return (bool)Get(key); }
        public int GetInt(string key) { return (int)Get(key); }
        public long GetLong(string key) { return (long)Get(key); }
        public string GetUtfString(string key) { return (string)Get(key); }
        public string[] GetUtfStringArray(string key) { return (string[])Get(key); }
        public ByteArray GetByteArray(string key) { return (ByteArray)Get(key); }
        public ISFSObject GetSFSObject(string key) { return (ISFSObject)Get(key); }
        public ISFSArray GetSFSArray(string key) { return (ISFSArray)Get(key); }

        public void PutBool(string key, bool value) { data[key] = value; }
        public void PutInt(string key, int value) { data[key] = value; }
        public void PutLong(string key, long value) { data[key] = value; }
        public void PutUtfString(string key, string value) { data[key] = value; }
        public void PutSFSObject(string key, ISFSObject value) { data[key] = value; }
        public void PutSFSArray(string key, ISFSArray value) { data[key] = value; }
        public void PutByteArray(string key, ByteArray value) { data[key] = value; }
    }

    public class SFSArray : ISFSArray
    {
        private readonly List<ISFSObject> items = new List<ISFSObject>();

        public int Count { get { return items.Count; } }
        public void AddSFSObject(ISFSObject value) { items.Add(value); }
        public ISFSObject GetSFSObject(int index) { return items[index]; }
    }
}

namespace Sfs2X.Util
{
    public class ByteArray
    {
        public byte[] Bytes { get; private set; }

        public ByteArray(byte[] bytes) { Bytes = bytes; }
    }
}
