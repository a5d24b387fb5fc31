using System;
using System.IO;

/// <summary>The game's web API stand-in for one test: its own copy of the server data that ships with the
/// host (GameServerData), on a free port of this machine; it can be stopped and started again on that port.</summary>
public sealed class TestServer : IDisposable
{
    public readonly string folder = Path.Combine(Path.GetTempPath(), "tuongky-server-" + Guid.NewGuid().ToString("N"));
    public readonly int port = GameServer.FreePort();
    public GameServer server { get; private set; }
    public string url { get { return "http://127.0.0.1:" + port; } }

    public TestServer()
    {
        string source = Path.Combine(AppContext.BaseDirectory, "GameServerData");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(folder, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Start();
    }

    public string Read(string path) { return File.ReadAllText(Path.Combine(folder, path)); }
    public void Write(string path, string text) { File.WriteAllText(Path.Combine(folder, path), text); }
    public void Delete(string path) { File.Delete(Path.Combine(folder, path)); }

    public void Start() { if (server == null) server = new GameServer(folder, port); }
    public void Stop() { server?.Dispose(); server = null; }

    public void Dispose()
    {
        Stop();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
