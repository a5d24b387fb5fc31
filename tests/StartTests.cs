using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using Xunit;

/// <summary>The program's start: SceneStart, as the host loads it, through to the MainGame scene.</summary>
public class StartTests : GameTest
{
    readonly TestServer server = new TestServer();
    readonly SystemLanguage systemLanguage = Application.systemLanguage;

    public override void Dispose()
    {
        Application.systemLanguage = systemLanguage;
        server.Dispose();
        base.Dispose();
    }

    static bool InMainGame() { return SceneManager.GetActiveScene().name == "MainGame"; }
    static bool RunToMainGame() { return PlayerLoop.RunUntil(InMainGame, 3000); }
    static LPopup RunToPopup() { PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted<LPopup>(), 3000); return VKLayerController.Instance.GetLayer<LPopup>(); }

    /// <summary>A later start of the game on this device: a fresh engine, the same data folder.</summary>
    void Restart()
    {
        PlayerLoop.Reset();
        Program.LoadFirstScene(server.url);
    }

    void SetVersion(string version, string maintain)
    {
        server.Write("version.json", server.Read("version.json")
            .Replace("\"version\": \"1.0.0\"", "\"version\": \"" + version + "\"")
            .Replace("\"maintain\": \"\"", "\"maintain\": \"" + maintain + "\""));
    }

    [Fact]
    public void SameVersionReachesMainGameWithTheConfigsOfTheVersionFile()
    {
        SceneStart start = Program.LoadFirstScene(server.url);

        Assert.True(RunToMainGame());
        Assert.Equal("v1.0.0", start.txtVersion.text);
        Assert.Equal("TUONGKY", DatabaseManager._gameConfig.gameName);
        Assert.Equal(3, DatabaseManager._createRoomConfig.gameTimes.Count);
        Assert.Equal(server.url + "/api", VKWebServiceController.domain);
        Assert.Equal(server.url + "/assets", VKAssetBundleController.Instance.assetConfig.link);
        Assert.NotNull(AssetManager.Instance);
        Assert.NotNull(SceneMainMenu.Instance);
    }

    [Fact]
    public void HigherVersionOnTheServerOpensNewVersionPopupAndStops()
    {
        SetVersion("1.0.1", "");
        Program.LoadFirstScene(server.url);

        LPopup popup = RunToPopup();
        Assert.Equal("NEW_VERSION", popup.txtTitle.text);
        Assert.Equal("UPDATE", popup.txtOk.text);
        Assert.False(popup.btClose.gameObject.activeSelf);
        PlayerLoop.RunFrames(300);
        Assert.False(InMainGame());
    }

    [Fact]
    public void MaintainTextOpensMaintenancePopupShowingIt()
    {
        SetVersion("1.0.0", "Bảo trì đến 10 giờ");
        Program.LoadFirstScene(server.url);

        LPopup popup = RunToPopup();
        Assert.Equal("MAINTENANCE", popup.txtTitle.text);
        Assert.Equal("Bảo trì đến 10 giờ", popup.txtContent.text);
        PlayerLoop.RunFrames(300);
        Assert.False(InMainGame());
    }

    [Fact]
    public void UnreachableVersionFileOpensErrorPopupWhoseReloadRunsTheStartAgain()
    {
        server.Stop();
        Program.LoadFirstScene(server.url);

        LPopup popup = RunToPopup();
        Assert.Equal("ERROR", popup.txtTitle.text);
        Assert.Equal("RELOAD", popup.txtOk.text);
        Assert.False(popup.btClose.gameObject.activeSelf);

        server.Start();
        ExecuteEvents.Click(popup.btOk.gameObject);
        Assert.True(RunToMainGame());
    }

    [Fact]
    public void VersionFileReadOnceIsUsedOnALaterStartWhileTheServerIsDown()
    {
        Program.LoadFirstScene(server.url);
        Assert.True(RunToMainGame());

        server.Stop();
        Restart();
        Assert.True(RunToMainGame());
        Assert.Equal(server.url + "/api", VKWebServiceController.domain);
    }

    [Fact]
    public void FirstStartNotInVietnameseAsksTheLanguageOnce()
    {
        Application.systemLanguage = SystemLanguage.English;
        Program.LoadFirstScene(server.url);
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted<LLanguage>(), 3000));
        LLanguage layer = VKLayerController.Instance.GetLayer<LLanguage>();
        Assert.Equal(new[] { "vi", "en", "zh-CN" }, layer.uiItems.ConvertAll(a => a.langCode));
        Assert.False(InMainGame());

        layer.uiItems.Find(a => a.langCode == "zh-CN").BtItemClickListener();
        Assert.True(RunToMainGame());
        Assert.True(VKLanguage.IsLanguageChinese());
        Assert.True(AssetManager.Instance.HasAssetFont());

        Restart();
        Assert.True(RunToMainGame());
        Assert.Null(VKLayerController.Instance.GetLayer<LLanguage>());
        Assert.Single(server.server.requests.FindAll(r => r.path.EndsWith("/assetfont")));
    }

    [Fact]
    public void VersionFileThatIsNotJsonOpensErrorPopup()
    {
        server.Write("version.json", "<html>502 Bad Gateway</html>");
        Program.LoadFirstScene(server.url);

        Assert.Equal("ERROR", RunToPopup().txtTitle.text);
        Assert.False(InMainGame());
    }

    [Fact]
    public void AssetBundleMissingOnTheServerOpensErrorPopupAndIsNotKept()
    {
        server.Delete("assets/window/assetgame");
        Program.LoadFirstScene(server.url);

        Assert.Equal("ERROR", RunToPopup().txtTitle.text);
        Assert.Empty(Directory.GetFiles(FileHelper.GetPath("bundles")));
    }
}
