using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VKSdk.UI;
using Xunit;

/// <summary>Every layer of the game opens where its callers open it, by its name through VKLayerController, once
/// the program has started and signed in as the Host runs it.</summary>
public class LayerTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    [Fact]
    public void EveryLayerOpensAndShowsWithoutAnException()
    {
        Program.LoadFirstScene(server.url);
        Assert.True(PlayerLoop.RunUntil(() => DatabaseManager._user != null, 3000));
        var errors = new List<string>();
        Application.LogCallback log = (condition, stack, type) =>
        {
            if (type == LogType.Exception) errors.Add(condition + "\n" + stack);
        };
        Application.logMessageReceived += log;
        var layerTypes = typeof(SceneStart).Assembly.GetTypes()
            .Where(t => typeof(VKLayer).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(VKLayer)).OrderBy(t => t.Name);
        var failed = new List<string>();
        foreach (Type t in layerTypes)
        {
            errors.Clear();
            VKLayer layer = null;
            try
            {
                if (t == typeof(LGameReplay))
                {
                    // The replay opens on the answer of a game's record, as the history asks for it.
                    GameWebService.SendGetHistoryInfoRequest("900001");
                    PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LGameReplay"), 600);
                    layer = VKLayerController.Instance.GetLayer("LGameReplay");
                }
                else layer = VKLayerController.Instance.ShowLayer(t.Name);
                if (layer == null) errors.Add("not opened");
                PlayerLoop.RunFrames(2);
            }
            catch (Exception ex)
            {
                errors.Add(ex.ToString());
            }
            if (errors.Count > 0) failed.Add(t.Name + ": " + errors[0]);
        }
        Application.logMessageReceived -= log;
        Assert.True(failed.Count == 0, string.Join("\n\n", failed));
    }
}
