/*
 * Drives burst attacks, boss defeat, stage clear, the clear screen's move to the next stage, and
 * game over through the built scene one frame at a time. Play.Seconds rounds seconds × 60 to a
 * frame count for EngineHost.Step, so Seconds(1.1f) runs 66 frames. Each test starts from
 * Play.StartGame, which points PlayerPrefs at a new temporary file, so score, lives and the saved
 * high score begin from their defaults. The helpers stop scheduled spawns, force time up, spawn
 * the stage's boss and drain lives, so each test decides what happens and when.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12-16 of jobs.md (burst, boss, clear, game over), then the rules they rest on.</summary>
public class BurstAndClearJobTests
{
    /// <summary>From the start with the spawn schedule off, so no enemy interferes.</summary>
    private static BurstAttackManager StartQuietGame()
    {
        Play.StartGame();
        // Spawning is switched off right after the title delay, so no scheduled enemy or bullet
        // changes the score, lives or bullet counts these tests assert.
        Play.Get<SpawnManager>().SetSpawningEnabled(false);
        // Returned so callers can read the burst mode, multiplier and remaining charges directly.
        return Play.Get<BurstAttackManager>();
    }

    private static void TimeUp()
    {
        // Zeroes the clock and runs one frame. Callers still step more frames before checking the
        // clear screen, because StageClear is expected only after a wait.
        Play.Get<StageTimer>().SetRemainingSeconds(0f);
        EngineHost.Step(1);
    }

    /// <summary>Stage 1's boss, spawned and configured as the schedule does, past its spawn invincibility.</summary>
    private static Enemy SpawnBoss()
    {
        EnemyPool pool = GameObject.Find("EnemyPool_BOSS").GetComponent<EnemyPool>();
        var entries = Play.Get<StageManager>().CurrentStageData.StageSpawnData.SpawnEntries;
        Enemy boss = pool.Spawn(new Vector3(5f, 5f, 0f), Quaternion.identity);
        // Uses the last spawn entry's data, which relies on the boss being the final entry of
        // stage 1's schedule.
        boss.Configure(entries[entries.Count - 1].EnemyData);
        // Waits 66 frames so the boss is past its spawn invincibility and TakeDamage on it counts.
        Play.Seconds(1.1f);
        return boss;
    }

    private static void LoseAllLives()
    {
        PlayerHealth player = Play.Get<PlayerHealth>();
        // A hit that lands during respawn invincibility is ignored, and the loop simply tries
        // again. The loop therefore ends when the state leaves Playing, whatever the 126-frame
        // wait covers.
        while (Play.State == GameState.Playing)
        {
            player.TryTakeHit("test");
            Play.Seconds(2.1f);
        }
    }

    [Fact]
    public void Job12_BurstThenSuperBurstClearBulletsWithEffectsAndEndAfterTheirTime()
    {
        BurstAttackManager burst = StartQuietGame();
        EnemyBulletPool bullets = Play.Get<EnemyBulletPool>();
        SpriteRenderer frame = GameObject.Find("TopFrame").GetComponent<SpriteRenderer>();
        // One enemy bullet is in flight, so the burst's clear shows as the active count going from
        // 1 to 0.
        bullets.Spawn(new Vector3(5f, 5f, 0f), Vector3.down, 1f);

        // C starts a normal burst. The test expects multiplier 2, time scale 0.35, the burst
        // voice, three charges dropping to 2, and mode text BA 10.
        EngineHost.Press(KeyCode.C);
        EngineHost.Step(1);
        Assert.Equal(BurstAttackMode.BurstAttack, burst.CurrentMode);
        Assert.Equal(2f, burst.ScoreMultiplier);
        Assert.Equal(0, bullets.GetActiveCount());
        Assert.Equal(0.35f, Time.timeScale, 3);
        Assert.Contains("voice_burst_attack", EngineHost.Sounds);
        Assert.Equal("BURST 2", Play.Text("BurstText"));
        Assert.Equal("BA 10", Play.Text("BurstModeText"));
        EngineHost.Step(6);
        // The trailing comma makes the zero check match only the exact value "_RippleStrength 0,".
        // A value such as 0.5 still passes, since it becomes "0.5,".
        string ripple = EngineHost.MaterialFloats(GameObject.Find("GameDisplay").GetComponent<RawImage>().material) + ",";
        Assert.Contains("_RippleStrength", ripple);
        Assert.DoesNotContain("_RippleStrength 0,", ripple);
        Assert.True(frame.enabled);
        // The frame must be shown in a colour with full red and no blue.
        Assert.Equal(1f, frame.color.r);
        Assert.Equal(0f, frame.color.b);

        bullets.Spawn(new Vector3(5f, 5f, 0f), Vector3.down, 1f);
        // The pad's North button during a burst upgrades it to a super burst. It clears the new
        // bullet, raises the multiplier to 3 and leaves one charge.
        EngineHost.PadPress("North");
        EngineHost.Step(1);
        Assert.Equal(BurstAttackMode.SuperBurstAttack, burst.CurrentMode);
        Assert.Equal(3f, burst.ScoreMultiplier);
        Assert.Equal(0, bullets.GetActiveCount());
        Assert.Contains("voice_super_burst_attack", EngineHost.Sounds);
        Assert.Equal("BURST 1", Play.Text("BurstText"));
        Assert.Equal("SBA 10", Play.Text("BurstModeText"));

        // After 630 frames the super burst is over. Mode, mode text, frame and time scale are all
        // back to normal.
        Play.Seconds(10.5f);
        Assert.Equal(BurstAttackMode.None, burst.CurrentMode);
        Assert.False(GameObject.Find("BurstModeText").GetComponent<TMP_Text>().enabled);
        Assert.False(frame.enabled);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Job13_BossDefeatAddsWholeSecondsTimesThousandThenClearsTheStage()
    {
        StartQuietGame();
        Enemy boss = SpawnBoss();
        // The expected score is read before the kill as current score plus the boss's
        // CalculatedScore, so only the time bonus is left to add.
        int score = Play.Get<ScoreManager>().CurrentScore + boss.CalculatedScore;

        // With 30.9 s left, the bonus is 30 whole seconds × 1000 = 30000; the fraction is dropped.
        Play.Get<StageTimer>().SetRemainingSeconds(30.9f);
        boss.TakeDamage(boss.CurrentHitPoint);
        Assert.Equal(score + 30000, Play.Get<ScoreManager>().CurrentScore);
        // At 90 frames the boss is still shown and play goes on. By 156 frames it is gone and the
        // stage is clear.
        Play.Seconds(1.5f);
        Assert.True(boss.gameObject.activeSelf);
        Assert.Equal(GameState.Playing, Play.State);

        Play.Seconds(1.1f);
        Assert.False(boss.gameObject.activeSelf);
        Assert.Equal(GameState.StageClear, Play.State);
        // The defeat sequence must log ten explosions and five big destroy sounds.
        Assert.Equal(10, EngineHost.Log.FindAll(line => line.Contains("Explosion effect spawned")).Count);
        Assert.Equal(5, EngineHost.Log.FindAll(line => line.Contains("Destroy SE played. Type: Big")).Count);
        // The bonus is shown six digits wide with leading zeros.
        Assert.Equal("TIME BONUS 030000", Play.Text("TimeBonus"));
    }

    [Fact]
    public void Job14_TimeUpShowsTheClearScreenWithNoBonus()
    {
        StartQuietGame();
        // With 500 points, both the clear screen's nine-digit score and the unchanged total show
        // that time up adds no bonus.
        Play.Get<ScoreManager>().AddScore(500);

        TimeUp();
        Play.Seconds(1f);

        Assert.True(Play.Get<StageTimer>().IsTimeUp);
        Assert.Equal(GameState.StageClear, Play.State);
        // False marks this clear as a time-up clear rather than a boss defeat.
        Assert.False(StageClearBonusManager.Instance.LastClearWasBossDefeat);
        Assert.Equal("STAGE 1 CLEAR", Play.Text("StageClearTitle"));
        Assert.Equal("SCORE 000000500", Play.Text("Score"));
        Assert.Equal("TIME BONUS 000000", Play.Text("TimeBonus"));
        Assert.Equal(500, Play.Get<ScoreManager>().CurrentScore);
        Assert.Contains("bgm_stage_clear", EngineHost.Sounds);
    }

    [Fact]
    public void Job15_ConfirmOnTheClearScreenStartsStage2KeepingScoreAndLivesWithBurstsRefilled()
    {
        BurstAttackManager burst = StartQuietGame();
        // Before time up, 1234 points are earned, one of two lives is lost and one burst charge is
        // spent. The next stage can then show what carries over and what is refilled.
        Play.Get<ScoreManager>().AddScore(1234);
        Play.Get<PlayerHealth>().TryTakeHit("test");
        burst.TryActivateBurstOrSuperBurst();
        TimeUp();
        Play.Seconds(2f);

        // Return on the clear screen leaves it still StageClear after 30 frames and Playing after
        // 66. The move to stage 2 therefore comes after a delay between those two points.
        EngineHost.Press(KeyCode.Return);
        Play.Seconds(0.5f);
        Assert.Equal(GameState.StageClear, Play.State);
        Play.Seconds(0.6f);

        Assert.Equal(GameState.Playing, Play.State);
        Assert.Equal(2, Play.Get<StageManager>().CurrentStageNumber);
        Assert.Equal(1234, Play.Get<ScoreManager>().CurrentScore);
        Assert.Equal(1, Play.Get<PlayerHealth>().CurrentLives);
        Assert.Equal(3, burst.RemainingBurstCount);
        // Precision 0 compares both values rounded to whole seconds.
        Assert.Equal(40f, Play.Get<StageTimer>().RemainingSeconds, 0);
    }

    [Fact]
    public void Job16_GameOverShowsAndSavesTheNewRecordThenReturnsToTitleForAFreshGame()
    {
        BurstAttackManager burst = StartQuietGame();
        // One million beats the 995000 high score that a fresh prefs file gives, so it is a new
        // record.
        Play.Get<ScoreManager>().AddScore(1000000);
        // One burst is spent, so the refill to 3 in the fresh game can be seen.
        burst.TryActivateBurstOrSuperBurst();

        LoseAllLives();
        Assert.Equal(GameState.GameOver, Play.State);
        // Spaces pad the score line so it lines up with the HI SCORE line.
        Assert.Equal("SCORE    001000000", Play.Text("Score"));
        Assert.Equal("HI SCORE 001000000", Play.Text("HighScore"));
        Assert.NotNull(GameObject.Find("NewRecord"));
        // The prefs file must contain the record, so it was written to disk and not only shown.
        Assert.Contains("=1000000", File.ReadAllText(Play.PrefsPath));

        // Space on game over returns to the title within one frame. Return then starts a fresh
        // stage 1 with score 0, two lives and three bursts, all read from the same manager object.
        EngineHost.Press(KeyCode.Space);
        EngineHost.Step(1);
        Assert.Equal(GameState.Title, Play.State);
        EngineHost.Press(KeyCode.Return);
        Play.Seconds(1f);

        Assert.Equal(GameState.Playing, Play.State);
        Assert.Equal(1, Play.Get<StageManager>().CurrentStageNumber);
        Assert.Equal(0, Play.Get<ScoreManager>().CurrentScore);
        Assert.Equal(2, Play.Get<PlayerHealth>().CurrentLives);
        Assert.Equal(3, burst.RemainingBurstCount);
    }

    [Fact]
    public void BurstPressSpendsNothingInSuperBurstOrWithNoChargesLeft()
    {
        BurstAttackManager burst = StartQuietGame();
        // The first press starts a burst and the second upgrades it to a super burst.
        Assert.True(burst.TryActivateBurstOrSuperBurst());
        Assert.True(burst.TryActivateBurstOrSuperBurst());

        // A third press during the super burst is refused and spends nothing, so one charge
        // remains.
        Assert.False(burst.TryActivateBurstOrSuperBurst());
        Assert.Equal(BurstAttackMode.SuperBurstAttack, burst.CurrentMode);
        Assert.Equal(1, burst.RemainingBurstCount);

        // Once the super burst ends, the last charge starts a normal burst. A further press with
        // no charges returns false and is logged.
        Play.Seconds(10.5f);
        Assert.True(burst.TryActivateBurstOrSuperBurst());
        Assert.False(burst.TryActivateBurstOrSuperBurst());
        Assert.Equal(BurstAttackMode.BurstAttack, burst.CurrentMode);
        Assert.Equal(0, burst.RemainingBurstCount);
        Assert.True(Play.Logged("Remaining Burst is 0"));
    }

    [Fact]
    public void TimeUpDuringTheBossSequenceClearsAtOnceWithTheBonusZeroed()
    {
        StartQuietGame();
        Enemy boss = SpawnBoss();

        // With 1.5 s left, the kill sets a bonus of 1 × 1000. The timer then runs out during the
        // defeat sequence, and the clear comes with the bonus set back to 0.
        Play.Get<StageTimer>().SetRemainingSeconds(1.5f);
        boss.TakeDamage(boss.CurrentHitPoint);
        Assert.Equal(1000, StageClearBonusManager.Instance.LastTimeBonus);
        Play.Seconds(1.6f);

        Assert.Equal(GameState.StageClear, Play.State);
        Assert.Equal(0, StageClearBonusManager.Instance.LastTimeBonus);
        Assert.Equal("TIME BONUS 000000", Play.Text("TimeBonus"));
    }

    [Fact]
    public void LastLifeLostDuringTheBossSequenceStaysAGameOverAfterTheDelay()
    {
        StartQuietGame();
        PlayerHealth player = Play.Get<PlayerHealth>();
        // Each 138-frame wait outlasts respawn invincibility, so every hit is taken, ending at
        // zero lives while still playing.
        while (player.CurrentLives > 0)
        {
            player.TryTakeHit("test");
            Play.Seconds(2.3f);
        }

        Enemy boss = SpawnBoss();
        // The boss is killed, and 30 frames into its defeat sequence a hit on the last life is
        // taken. After 150 more frames the state must be game over, and no stage clear may ever
        // have been logged.
        boss.TakeDamage(boss.CurrentHitPoint);
        Play.Seconds(0.5f);
        Assert.True(player.TryTakeHit("test"));
        Play.Seconds(2.5f);

        Assert.Equal(GameState.GameOver, Play.State);
        Assert.False(Play.Logged("StageClear starts now"));
    }

    [Fact]
    public void FinalStageClearAutoProceedsToTitleOrInDemoModeToGameOver()
    {
        // Two passes, with the demo flag off and then on; each pass starts a new game.
        foreach (bool demo in new[] { false, true })
        {
            StartQuietGame();
            GameScene.Set(Play.Get<StageManager>(), "demoModeGameOverAfterFinalStageClear", demo);
            // Time up on stage 1, then Z on the clear screen, reaches stage 2 within 66 frames.
            // Spawning is switched off again for stage 2 before its own time up.
            TimeUp();
            EngineHost.Press(KeyCode.Z);
            Play.Seconds(1.1f);
            Play.Get<SpawnManager>().SetSpawningEnabled(false);
            TimeUp();

            // After 630 frames it is still on the clear screen. 36 frames later it moves on with
            // no key press: to the title with the stage back at 1, or in demo mode to game over
            // with stage 2 kept.
            Play.Seconds(10.5f);
            Assert.Equal(GameState.StageClear, Play.State);
            Play.Seconds(0.6f);

            Assert.Equal(demo ? GameState.GameOver : GameState.Title, Play.State);
            Assert.Equal(demo ? 2 : 1, Play.Get<StageManager>().CurrentStageNumber);
        }
    }

    [Fact]
    public void GameOverBelowTheHighScoreHidesNewRecordAndSavesNothing()
    {
        StartQuietGame();

        // Losing all lives with no points ends below the 995000 high score. No NewRecord object
        // appears and no prefs file is written.
        LoseAllLives();

        Assert.Equal("HI SCORE 000995000", Play.Text("HighScore"));
        Assert.Null(GameObject.Find("NewRecord"));
        Assert.False(File.Exists(Play.PrefsPath));
    }
}
