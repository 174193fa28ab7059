/*
 * Start-up behaviour is checked end to end through a simulated engine: each test builds a fresh
 * game with Play.Build or Play.StartGame, advances frames with EngineHost.Step or game time with
 * Play.Seconds, injects clicks, keys and pad presses, then asserts on Unity statics, on scene
 * objects looked up by name and on the EngineHost.Sounds log. Most tests first call
 * Play.PickWindow so the display-mode choice is finished before title input counts.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1-4 and 17-19 of jobs.md, from the start, then the rules they rest on.</summary>
public class StartUpJobTests
{
    [Fact]
    public void Job1_SettingsAreAppliedAtStartAndAgainWhenFocusReturns()
    {
        Play.Build();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        // With a 1/60 fixed step, a 4/60 cap on the frame delta allows at most four fixed updates
        // in one long frame; both are compared to five decimal places.
        Assert.Equal(1f / 60f, Time.fixedDeltaTime, 5);
        Assert.Equal(4f / 60f, Time.maximumDeltaTime, 5);

        // Changing the rate while unfocused survives the focus loss, and only regaining focus puts
        // 60 back, so the settings are reapplied on focus gain, not on loss.
        Application.targetFrameRate = 30;
        EngineHost.Focus(false);
        Assert.Equal(30, Application.targetFrameRate);
        EngineHost.Focus(true);
        Assert.Equal(60, Application.targetFrameRate);
    }

    [Fact]
    public void Job2_FullScreenPickSetsTheDisplayThenTheTitleShowsInTheFittedLayout()
    {
        Play.Build();
        EngineHost.Step(2);
        Assert.NotNull(GameObject.Find("DisplayModeSelect"));

        Assert.True(EngineHost.Click("FullScreen"));
        Assert.Equal(1920, Screen.width);
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        EngineHost.Step(3);

        Assert.Null(GameObject.Find("DisplayModeSelect"));
        Assert.NotNull(GameObject.Find("TitleCanvas"));
        // The fitted layout scales a root that is 320 units tall up to the 1080-pixel screen
        // height, giving 1080 / 320 = 3.375.
        Assert.Equal(1080f / 320f, GameObject.Find("FixedAspectRoot").transform.localScale.x, 4);
        Camera camera = Camera.main;
        // A 240-pixel-wide render texture at aspect 0.75 implies a 320-pixel height, matching the
        // root's 320 units.
        Assert.Equal(0.75f, camera.aspect, 4);
        Assert.Equal(10f, camera.orthographicSize);
        Assert.Equal(240, camera.targetTexture.width);
        Assert.Same(camera.targetTexture, GameObject.Find("GameDisplay").GetComponent<RawImage>().texture);
    }

    [Fact]
    public void Job3_TitleBlinksWithItsBgmAndPadSouthStartsAfterTheStartSound()
    {
        Play.Build();
        Play.PickWindow();
        TMP_Text prompt = GameObject.Find("PressStart").GetComponent<TMP_Text>();
        Assert.Contains("bgm_title", EngineHost.Sounds);
        // The prompt is hidden after one second and shown again after two, so it toggles once per
        // second.
        Play.Seconds(1f);
        Assert.False(prompt.enabled);
        Play.Seconds(1f);
        Assert.True(prompt.enabled);

        EngineHost.PadPress("South");
        // One frame is needed before the start sound appears in the log, and Playing only begins
        // after a further 0.6 seconds.
        EngineHost.Step(1);
        Assert.Equal("se_game_start", EngineHost.Sounds.Last());
        Play.Seconds(0.6f);
        Assert.Equal(GameState.Playing, Play.State);
    }

    [Fact]
    public void Job4_StageStartsWithBackgroundStarsIntroVoiceBgmTimerAndHud()
    {
        Play.StartGame();
        Transform background = GameObject.Find("BackgroundA").transform;
        // The star with the greatest y is the topmost one, so its downward scroll can be checked
        // over a second.
        Transform star = Object.FindObjectsByType<ScrollingStar>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .OrderBy(s => s.transform.position.y).Last().transform;
        float backgroundY = background.position.y;
        float starY = star.position.y;
        Assert.Equal("stage1_background_a", background.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Contains("voice_stage1_intro", EngineHost.Sounds);
        Assert.Contains("bgm_stage1", EngineHost.Sounds);
        Assert.Equal("SCORE 000000000", Play.Text("ScoreText"));
        Assert.Equal("STAGE 1", Play.Text("StageText"));
        Assert.Equal("LIVES 2", Play.Text("LivesText"));
        Assert.Equal("BURST 3", Play.Text("BurstText"));

        Play.Seconds(1f);
        Assert.True(background.position.y < backgroundY);
        Assert.True(star.position.y < starY);
        // The timer starts at 60 and has counted down one second; the text pads it to three digits
        // after two spaces.
        Assert.Equal("TIME  059", Play.Text("TimeText"));
        string typed = Play.Text("MessageText");
        // A non-empty proper prefix of the 20-character message shows the text is still being
        // typed out one second in.
        Assert.True(typed.Length > 0 && "STAGE 1  OUTER ORBIT".StartsWith(typed) && typed.Length < 20);

        Play.Seconds(6f);
        Assert.Null(GameObject.Find("MessageText"));
    }

    [Fact]
    public void Job17_RecordFromAGameOverIsShownByTheNextRun()
    {
        Play.StartGame();
        ScoreManager.Instance.AddScore(1000000);
        Play.Get<GameStateManager>().ChangeToGameOver();
        EngineHost.Step(1);
        Assert.NotNull(GameObject.Find("NewRecord"));

        // Rebuilding from the same prefs path keeps the saved record, so the new run shows
        // 1,000,000 as the high score while its own score stays lower and no NewRecord appears.
        Play.Build(Play.PrefsPath);
        Play.PickWindow();
        EngineHost.Press(KeyCode.Return);
        Play.Seconds(1f);
        Play.Get<GameStateManager>().ChangeToGameOver();
        EngineHost.Step(1);
        Assert.Equal("HI SCORE 001000000", Play.Text("HighScore"));
        Assert.Null(GameObject.Find("NewRecord"));
    }

    [Fact]
    public void Job18_EscapeQuitsAndNoFrameRunsAfter()
    {
        Play.Build();
        Play.PickWindow();
        EngineHost.Press(KeyCode.Escape);
        EngineHost.Step(1);
        Assert.True(EngineHost.QuitRequested);
        // Time.time staying fixed over ten further frames shows that no frame runs once quit is
        // requested.
        float time = Time.time;
        EngineHost.Step(10);
        Assert.Equal(time, Time.time);
    }

    [Fact]
    public void Job19_DebugKeysPlayTheImpactsAndTheFlash()
    {
        Play.Build();
        Play.PickWindow();
        EngineHost.Press(KeyCode.Alpha8);
        EngineHost.Step(1);
        Assert.True(Play.Logged("Play BA impact"));
        // Each debug key slows time, 0.35 for key 8 and 0.2 for key 9, and one second later the
        // scale is back to 1.
        Assert.Equal(0.35f, Time.timeScale, 4);
        Material ripple = GameObject.Find("GameDisplay").GetComponent<RawImage>().material;
        Assert.Contains("_RippleProgress 0.042", EngineHost.MaterialFloats(ripple));
        EngineHost.Press(KeyCode.Alpha9);
        EngineHost.Step(1);
        Assert.True(Play.Logged("Play SBA impact"));
        Assert.Equal(0.2f, Time.timeScale, 4);
        Play.Seconds(1f);
        Assert.Equal(1f, Time.timeScale);

        EngineHost.Press(KeyCode.F);
        // The flash is visible with alpha above 0.2 after six frames and disabled by sixteen.
        EngineHost.Step(6);
        Image flash = GameObject.Find("FlashImage").GetComponent<Image>();
        Assert.True(flash.enabled && flash.color.a > 0.2f);
        EngineHost.Step(10);
        Assert.False(flash.enabled);
    }

    [Fact]
    public void TitleInputIsHeldBackWhilePickingAndRepeatedPressesStartOnce()
    {
        Play.Build();
        EngineHost.Step(2);
        // Return pressed while the display mode is still being picked must not start the game or
        // play the start sound.
        EngineHost.Press(KeyCode.Return);
        Play.Seconds(1f);
        Assert.Equal(GameState.Title, Play.State);
        Assert.DoesNotContain("se_game_start", EngineHost.Sounds);

        EngineHost.Click("Window800");
        EngineHost.Step(3);
        // Two start keys five frames apart must still produce exactly one start sound.
        EngineHost.Press(KeyCode.Z);
        EngineHost.Step(5);
        EngineHost.Press(KeyCode.Space);
        Play.Seconds(1f);
        Assert.Equal(GameState.Playing, Play.State);
        Assert.Single(EngineHost.Sounds, "se_game_start");
    }

    [Fact]
    public void FirstPlayingFromTheTitleResetsForANewGame()
    {
        Play.Build();
        Play.PickWindow();
        // Score added on the title screen is cleared when the first Playing state begins.
        ScoreManager.Instance.AddScore(500);
        EngineHost.Press(KeyCode.Return);
        Play.Seconds(1f);
        Assert.Equal(0, ScoreManager.Instance.CurrentScore);
        Assert.True(Play.Logged("New game state was reset."));
    }
}
