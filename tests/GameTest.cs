using System;
using System.IO;
using UnityEngine;

/// <summary>Each test starts the engine afresh, with its own data folder (PlayerPrefs, persistent data).</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "tuongky-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
        PlayerLoop.Reset();
        Sfs2X.SmartFoxServer.Reset();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
