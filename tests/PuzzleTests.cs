using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VKSdk.UI;
using Xunit;
using Xunit.Abstractions;

public class PuzzleTests : GameTest
{
    readonly TestServer server = new TestServer();
    readonly ITestOutputHelper output;
    public PuzzleTests(ITestOutputHelper output) { this.output = output; }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    [Fact]
    public void Explore()
    {
        var errors = new List<string>();
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception || t == LogType.Error) errors.Add(c + "\n" + s); };
        StartSignedIn(server);
        VKLayerController.Instance.GetLayer<LMainMenu>().BtCoTheClickListener();
        PlayerLoop.RunFrames(60);
        foreach (var e in errors) output.WriteLine(e);
        output.WriteLine(string.Join("\n", server.server.requests));
    }
}
