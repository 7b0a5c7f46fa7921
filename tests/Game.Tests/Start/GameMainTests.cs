/*
 * The app start is checked by adding GameMain to an object named "Game" and running two frames.
 * TestSupport.Listen records each "system:game_load" broadcast and registers its own removal in
 * m_undo. Dispose runs those undos, removes GameMain's reload listener, disconnects the socket,
 * stops the game and restores the static flags the tests change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The app start: GameMain on "Game" sets up config, managers and SDKs, then the dev menu or the game load; and its reload
public class GameMainTests : IDisposable
{
    /// <summary>
    /// Cleanup actions gathered during a test, run in Dispose.
    /// </summary>
    readonly List<Action> m_undo = new List<Action>();
    GameMain m_main;

    public GameMainTests()
    {
        PlayerLoop.Reset();
        Const.GAME_INIT_FINISH = false;
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.invalid;
    }

    public void Dispose()
    {
        m_undo.ForEach(a => a());
        if (m_main != null)
        {
            // Removes the reload listener so later broadcasts no longer reach this GameMain.
            MsgManager.RemoveListener("system:reload", new Callback(m_main.Reload));
        }
        NetSocket.DisConnect();
        TestSupport.StopGame();
        Const.GAME_INIT_FINISH = false;
        Const.IS_RELEASE = false;
        Const.RELOAD_INTERVAL = 300;
        UrlReplaceModel.BACKSTAGE_SELECT = BACKSTAGE_SELECT_TYPE.invalid;
    }

    void Boot()
    {
        m_main = new GameObject("Game").AddComponent<GameMain>();
        // Two frames let the start-up run to its end.
        PlayerLoop.Frames(2);
    }

    [Fact]
    public void StartOpensTheDevMenuWhoseTestButtonLoadsTheGame()
    {
        List<Hashtable> loads = TestSupport.Listen("system:game_load", m_undo);
        Boot();
        GameObject menu = GameObject.Find("UI_root/AMeau_uiwindow");
        Assert.NotNull(menu);
        Assert.True(Const.GAME_INIT_FINISH);
        Assert.True(GameUtil.IsPlaying);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Contains("InitWithAppId(" + Const.BUGLY_APP_ID + ")", BuglyAgent.s_calls);
        Assert.Contains("InitFacebook()", FlurryStat.s_calls);
        Assert.Empty(loads);

        UICamera.Click(GameObject.Find("UI_root/AMeau_uiwindow/test_use_btn"));
        PlayerLoop.Frames(2);
        Assert.Single(loads);
        Assert.Equal(BACKSTAGE_SELECT_TYPE.test, UrlReplaceModel.BACKSTAGE_SELECT);
    }

    [Fact]
    public void ReleaseBuildLoadsTheGameWithoutTheDevMenu()
    {
        Const.IS_RELEASE = true;
        List<Hashtable> loads = TestSupport.Listen("system:game_load", m_undo);
        Boot();
        Assert.Single(loads);
        Assert.Null(GameObject.Find("UI_root/AMeau_uiwindow"));
    }

    // Each reload starts again once (a reload after the first start loads the game): two reloads, two loads
    [Fact]
    public void ReloadStartsAgainOnceEachTime()
    {
        Boot();
        GameObject manager = GameObject.Find("Manager");
        // A marker table that should not survive a reload.
        BinDatabase.AddTable("op_x", 0, new byte[] { 1 });
        List<Hashtable> loads = TestSupport.Listen("system:game_load", m_undo);
        MsgManager.Broadcast("system:reload");
        PlayerLoop.Frames(2);
        Assert.Single(loads);
        // Unity's == reports a destroyed object as null, so the old Manager is gone and a new one
        // stands in its place.
        Assert.True(manager == null);
        Assert.NotNull(GameObject.Find("Manager"));
        Assert.Null(BinDatabase.GetTable("op_x"));      // the static tables start again too
        MsgManager.Broadcast("system:reload");
        PlayerLoop.Frames(2);
        Assert.Equal(2, loads.Count);
    }

    // The reload's new UI_root takes the windows (the old one dies only at the frame's end)
    [Fact]
    public void AfterReloadTheDevMenuOpensAndItsButtonWorks()
    {
        Boot();
        MsgManager.Broadcast("system:reload");
        PlayerLoop.Frames(2);
        List<Hashtable> loads = TestSupport.Listen("system:game_load", m_undo);
        MsgManager.Broadcast("AMeau:action_open");
        PlayerLoop.Frames(2);
        UICamera.Click(GameObject.Find("UI_root/AMeau_uiwindow/dev_use_btn"));
        PlayerLoop.Frames(2);
        Assert.Single(loads);
        Assert.Equal(BACKSTAGE_SELECT_TYPE.dev, UrlReplaceModel.BACKSTAGE_SELECT);
    }

    [Fact]
    public void ResumeReloadsOnlyAfterTheReloadInterval()
    {
        Boot();
        List<Hashtable> loads = TestSupport.Listen("system:game_load", m_undo);
        // A pause followed by a resume does not reload while the default 300 s interval has not
        // passed.
        PlayerLoop.Pause(true);
        PlayerLoop.Pause(false);
        Assert.Empty(loads);

        // With an interval of −1, the next resume reloads and the game loads again.
        Const.RELOAD_INTERVAL = -1;
        PlayerLoop.Pause(true);
        PlayerLoop.Pause(false);
        Assert.Single(loads);

        // Inside the game a resume does not reload, even with the interval at −1.
        Const.IS_IN_GAME = true;
        m_undo.Add(() => Const.IS_IN_GAME = false);
        PlayerLoop.Pause(true);
        PlayerLoop.Pause(false);
        Assert.Single(loads);
    }

    [Fact]
    public void QuitStopsThePlaying()
    {
        Boot();
        Application.Quit();
        // Quitting clears GameUtil.IsPlaying.
        Assert.False(GameUtil.IsPlaying);
    }
}
