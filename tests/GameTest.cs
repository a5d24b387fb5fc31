using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using VKSdk.UI;
using Xunit;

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
        // A fresh process: the game's statics (the user's cache, the last chat's time, a lesson left open…) as it starts.
        foreach (var pair in freshStatics) pair.Key.SetValue(null, pair.Value);
    }

    static readonly Dictionary<FieldInfo, object> freshStatics = typeof(SceneStart).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    /// <summary>The program's start as the Host runs it, signed in as a guest, run until the main menu shows and the
    /// game server's client is logged in.</summary>
    protected static void StartSignedIn(TestServer server)
    {
        Program.LoadFirstScene(server.url);
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LMainMenu")
            && SfsChessManager.Instance != null && SfsChessManager.Instance.IsConnected()
            && Sfs2X.SmartFoxServer.GetUser(DatabaseManager._user.userid.ToString()) != null, 3000));
        PlayerLoop.RunFrames(5);
    }

    /// <summary>A room as the game server keeps it: its details in its roomDetails variable, and those users joined
    /// to it as players.</summary>
    protected static Room ServerRoom(RoomSettings settings, SFSObject details, params User[] players)
    {
        settings.Variables.Add(new SFSRoomVariable("roomDetails", details));
        Room room = SmartFoxServer.CreateRoom(settings);
        foreach (User player in players) SmartFoxServer.JoinRoom(player, room, false, settings.Password);
        return room;
    }

    /// <summary>The open layer of that type, or null.</summary>
    protected static T Layer<T>() where T : VKLayer { return VKLayerController.Instance.GetLayer<T>(); }

    /// <summary>The profile as the menu bar opens it, then its settings tab as the tab row's click selects it
    /// (the row's change is wired to LUserInfo.OnTabChange in the prefab).</summary>
    protected static TabLUserInfoSetting SettingsTab()
    {
        MenuBarController.Instance.OpenTabUserInfo(0);
        LUserInfo userInfo = Layer<LUserInfo>();
        userInfo.tabSlide.buttons[4].onClick.Invoke();
        userInfo.OnTabChange();
        return userInfo.tabSetting;
    }

    /// <summary>Signs out from the settings tab and signs in with the Callania account gtv1003, run until the main menu shows.</summary>
    protected static void SignInWithCallania()
    {
        SettingsTab().BtSignOutAccountClickListener();
        Layer<LPopup>().BtOkClickListener();
        Layer<LSignin>().BtSigninCALLANIAClickListener();
        LSigninPopupCallania signin = Layer<LSigninPopupCallania>();
        signin.inpSigninUsername.text = "gtv1003";
        signin.inpSigninPassword.text = "matkhau3";
        signin.BtSigninOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LMainMenu"), 600));
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
