// The host's part: what Unity does when the game starts. It starts the stand-in of the game's web API on this
// machine, loads the first scene (SceneStart, its version file read from that stand-in), registers the
// MainGame scene, and runs the player loop printing the log until the start has reached MainGame.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public const int MaxFrames = 6000;
    public const int FramesAfterStart = 60;

    public static int Main(string[] args)
    {
        Application.printLog = true;
        using (var server = new GameServer(Path.Combine(AppContext.BaseDirectory, "GameServerData")))
        {
            Debug.Log("Game web API stand-in at " + server.url);
            LoadFirstScene(server.url);
            bool reached = PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "MainGame", MaxFrames);
            if (!reached)
            {
                Debug.LogError("The start did not reach the MainGame scene");
                return 1;
            }
            PlayerLoop.RunFrames(FramesAfterStart);
            Debug.Log("MainGame scene running: " + (SceneMainMenu.Instance != null));
            return 0;
        }
    }

    /// <summary>Registers the game's scenes and loads the first one: a SceneStart reading its version file
    /// from the web API at that address.</summary>
    public static SceneStart LoadFirstScene(string serverUrl)
    {
        SceneStart sceneStart = null;
        SceneManager.Register("SceneStart", () =>
        {
            sceneStart = UnityEngine.Object.Instantiate(Resources.Load<SceneStart>("SceneStart"));
            sceneStart.urlVersion = serverUrl + "/version.json";
        });
        SceneManager.Register("MainGame", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("SceneMainMenu")));
        SceneManager.LoadScene("SceneStart");
        return sceneStart;
    }
}
