using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 5-11 of jobs.md (player and enemies) from the start, then the rules they rest on.</summary>
public class PlayerAndEnemyJobTests
{
    /// <summary>Runs frames until the spawn schedule's clock reaches the given stage time.</summary>
    private static void Until(float stageSeconds)
    {
        SpawnManager spawner = Play.Get<SpawnManager>();
        // The loop is capped at 3600 frames, so it ends even if the schedule's clock stops short
        // of the target.
        for (int i = 0; i < 3600 && spawner.ElapsedTimeSeconds < stageSeconds; i++)
        {
            EngineHost.Step(1);
        }
    }

    private static void StartInvincible()
    {
        Play.StartGame();
        Play.Get<PlayerHealth>().SetInvincible(true);
    }

    private static Enemy Active(string enemyName)
    {
        // Only active enemies are searched, so a defeated or pooled one is never returned. The
        // method returns null when none matches.
        return Object.FindObjectsByType<Enemy>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .FirstOrDefault(enemy => enemy.EnemyName == enemyName);
    }

    private static List<EnemyBullet> EnemyBullets()
    {
        return Object.FindObjectsByType<EnemyBullet>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).ToList();
    }

    private static string SpriteOf(Component component)
    {
        // Takes the sprite of the first SpriteRenderer in the object or its children; the tests
        // use it to tell bullet kinds apart.
        return component.GetComponentInChildren<SpriteRenderer>().sprite.name;
    }

    private static bool[] ShootersOn(Enemy enemy)
    {
        // One flag per EnemyShooter in the order GetComponents returns them. The tests compare
        // these arrays by shooter position.
        return enemy.GetComponents<EnemyShooter>().Select(shooter => shooter.enabled).ToArray();
    }

    /// <summary>An effect prefab saved inactive at scale 2, so its first clone is played before its Awake.</summary>
    private static T InactivePrefab<T>() where T : Component
    {
        GameObject prefab = EngineHost.CreatePrefab(typeof(T).Name);
        prefab.transform.localScale = new Vector3(2f, 2f, 1f);
        prefab.SetActive(false);
        return prefab.AddComponent<T>();
    }

    /// <summary>One press of Z: the angles (degrees from up, + toward -x) of the set it fires; then waits it out.</summary>
    private static float[] FireOneSet()
    {
        EngineHost.Press(KeyCode.Z);
        EngineHost.Step(1);
        // atan2(-up.x, up.y) gives 0 for straight up and +30 for a bullet leaning 30° toward -x.
        // Angles are rounded to one decimal and sorted, so a set compares as an array.
        float[] angles = Object.FindObjectsByType<PlayerBullet>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .Select(bullet => (float)System.Math.Round(Mathf.Atan2(-bullet.transform.up.x, bullet.transform.up.y) * Mathf.Rad2Deg, 1))
            .OrderBy(angle => angle).ToArray();
        // The 90-frame wait lets this set clear before the next press, so each call sees only its
        // own bullets.
        Play.Seconds(1.5f);
        return angles;
    }

    [Fact]
    public void Job5_ArrowsAndThePadMoveTheShipInsideThePlayAreaAndTheVisualTilts()
    {
        StartInvincible();
        Transform ship = Play.Get<PlayerController>().transform;
        Transform visual = ship.Find("Visual");

        // Holding right for six frames tilts the visual to -7.5° about y. A second later the ship
        // rests at x = 12 with the full -15° tilt.
        EngineHost.Hold(KeyCode.RightArrow);
        EngineHost.Step(6);
        Assert.Equal(Quaternion.Euler(0f, -7.5f, 0f).y, visual.localRotation.y, 4);
        Play.Seconds(1f);
        Assert.Equal(12f, ship.position.x);
        Assert.Equal(Quaternion.Euler(0f, -15f, 0f).y, visual.localRotation.y, 4);

        EngineHost.Release(KeyCode.RightArrow);
        // Dpad left for 30 frames moves the ship from 12 back to 7 and tilts it the other way.
        EngineHost.PadDpad(new Vector2(-1f, 0f));
        Play.Seconds(0.5f);
        Assert.Equal(7f, ship.position.x, 3);
        Assert.Equal(Quaternion.Euler(0f, 15f, 0f).y, visual.localRotation.y, 4);

        EngineHost.PadDpad(Vector2.zero);
        // Stick up for 120 frames stops the ship at y = 9.5. With no sideways input the tilt
        // returns to 0.
        EngineHost.PadStick(new Vector2(0f, 1f));
        Play.Seconds(2f);
        Assert.Equal(9.5f, ship.position.y);
        Assert.Equal(0f, visual.localRotation.y, 4);
    }

    [Fact]
    public void Job6_ZFiresThreeWaySetsFiveAndSevenInBurstXNarrowsThemAndHitsShowAnEffect()
    {
        StartInvincible();
        // The normal shot is three bullets 30° apart, and holding X narrows the spread to 15°.
        Assert.Equal(new[] { -30f, 0f, 30f }, FireOneSet());

        EngineHost.Hold(KeyCode.X);
        Assert.Equal(new[] { -15f, 0f, 15f }, FireOneSet());
        EngineHost.Release(KeyCode.X);

        // Each C press is followed by 42 frames before firing. In burst the set is five bullets at
        // 22.5° steps, and in super burst seven at 20° steps.
        EngineHost.Press(KeyCode.C);
        Play.Seconds(0.7f);
        Assert.Equal(new[] { -45f, -22.5f, 0f, 22.5f, 45f }, FireOneSet());

        EngineHost.Press(KeyCode.C);
        Play.Seconds(0.7f);
        Assert.Equal(new[] { -60f, -40f, -20f, 0f, 20f, 40f, 60f }, FireOneSet());

        // Holding the pad's South button fires for 120 frames, after which at least one hit effect
        // with no parent must exist.
        EngineHost.PadHold("South");
        Play.Seconds(2f);
        Assert.Contains(Object.FindObjectsByType<HitEffect>(FindObjectsInactive.Include, FindObjectsSortMode.None),
            effect => effect.transform.parent == null);
    }

    [Fact]
    public void Job7_EntriesSpawnFromTheirPoolsWithTheWarpSkipNormalsUnderTheMidBossAndTheBossFadesToItsBgm()
    {
        StartInvincible();
        // At 1 s the first ZKA sits in its pool with the spawn warp material. 30 frames later its
        // visual is back on the default sprite material.
        Until(1f);
        Enemy zka = Active("ZKA");
        SpriteRenderer zkaVisual = zka.transform.Find("Visual").GetComponent<SpriteRenderer>();
        Assert.Equal("EnemyPool_ZKA", zka.transform.parent.name);
        Assert.StartsWith("SpawnRasterWarp_Runtime", zkaVisual.sharedMaterial.name);
        Play.Seconds(0.5f);
        Assert.Equal("Sprites-Default", zkaVisual.sharedMaterial.name);

        // At 12.6 s the mid boss is active, so the normal CHB entry due then is skipped and
        // logged.
        Until(12.6f);
        Assert.True(Play.Get<SpawnManager>().IsMidBossActive);
        Assert.True(Play.Logged("Skipped Normal enemy spawn because MidBoss is active. Enemy: CHB"));

        // At 25.5 s the boss comes from its own pool and CHB was never spawned. The first
        // AudioSource on AudioManager must be playing the boss BGM.
        Until(25.5f);
        Assert.Equal("EnemyPool_BOSS", Active("BOSS").transform.parent.name);
        Assert.False(Play.Logged("Spawned Enemy from Pool: CHB"));
        AudioSource bgm = GameObject.Find("AudioManager").transform.GetComponents<AudioSource>()[0];
        Assert.Equal("bgm_stage1_boss", bgm.clip.name);
        Assert.True(bgm.isPlaying);
    }

    [Fact]
    public void Job8_EnemiesGoStraightStopAndRetreatFlyFreeHomeInAndHoverLikeABoss()
    {
        StartInvincible();
        // Over one stage second, the straight-moving ZKA goes about 3 units down with no sideways
        // drift.
        Until(1.5f);
        Vector3 straightFrom = Active("ZKA").transform.position;
        Until(2.5f);
        Assert.Equal(0f, Active("ZKA").transform.position.x - straightFrom.x, 3);
        Assert.InRange(Active("ZKA").transform.position.y - straightFrom.y, -3.1f, -2.9f);

        Until(4.5f);
        // ZKA2 stays still for a second and then moves up. ZKC travels along (-0.3, -1)
        // normalized, so its x is about -0.287, and its up.x must be about +0.287.
        Vector3 stopped = Active("ZKA2").transform.position;
        Vector3 freeFrom = Active("ZKC").transform.position;
        Until(5.5f);
        Assert.Equal(stopped, Active("ZKA2").transform.position);
        Vector3 free = (Active("ZKC").transform.position - freeFrom).normalized;
        Assert.Equal(new Vector2(-0.3f, -1f).normalized.x, free.x, 3);
        Assert.Equal(-free.x, Active("ZKC").transform.up.x, 3);
        Until(6.5f);
        Assert.True(Active("ZKA2").transform.position.y > stopped.y);

        Until(7.5f);
        // By 7.5 s ZKC2 must be right of x = 3.2.
        Assert.True(Active("ZKC2").transform.position.x > 3.2f);

        foreach (float seconds in new[] { 14.5f, 20f, 26f })
        {
            // At each of the three sample times the mid boss must hover inside x 3.5 to 6.5 and y
            // 4 to 7. By 29.5 s it is gone and its exit is logged.
            Until(seconds);
            Vector3 hover = Active("MIDBOSS").transform.position;
            Assert.InRange(hover.x, 3.5f, 6.5f);
            Assert.InRange(hover.y, 4f, 7f);
        }

        Until(29.5f);
        Assert.Null(Active("MIDBOSS"));
        Assert.True(Play.Logged("MidBoss left the gameplay area"));
    }

    [Fact]
    public void Job9_MidBossPhasesBossPatternsWithTheirVariantsAndRageAtLowHitPoints()
    {
        StartInvincible();
        Until(17f);
        Enemy midBoss = Active("MIDBOSS");
        // At 17 s only the mid boss's second shooter is on. By 22 s, after the Finale phase
        // change, the third is on as well.
        Assert.Equal(new[] { false, true, false }, ShootersOn(midBoss));
        Until(22f);
        Assert.Equal(new[] { false, true, true }, ShootersOn(midBoss));
        Assert.True(Play.Logged("MIDBOSS(Clone): Attack phase changed to Finale"));
        midBoss.TakeDamage(midBoss.CurrentHitPoint);

        Until(28.5f);
        Enemy boss = Active("BOSS");
        // At 28.5 s the boss's first three shooters are on and the last two off, with normal,
        // needle and orb bullets in flight.
        Assert.Equal(new[] { true, true, true, false, false }, ShootersOn(boss));
        List<string> sprites = EnemyBullets().Select(SpriteOf).ToList();
        Assert.Contains("enemy_bullet", sprites);
        Assert.Contains("enemy_bullet_needle", sprites);
        Assert.Contains("enemy_bullet_orb", sprites);

        // Dropping the boss to 60 HP starts rage on the next frame, leaving only the last two
        // shooters on. Within 180 frames split-child bullets appear.
        boss.TakeDamage(boss.CurrentHitPoint - 60);
        EngineHost.Step(1);
        Assert.True(Play.Logged("BOSS Rage Mode Started. Current HP: 60"));
        Assert.Equal(new[] { false, false, false, true, true }, ShootersOn(boss));
        Play.Seconds(3f);
        Assert.Contains("enemy_bullet_splitchild", EnemyBullets().Select(SpriteOf));
    }

    [Fact]
    public void Job10_FlaggedMidBossFlashesBlinksScoresTimesTheBurstClearsBulletsWithBonusAndFlashesTheScreen()
    {
        StartInvincible();
        Until(13.5f);
        Enemy midBoss = Active("MIDBOSS");
        SpriteRenderer visual = midBoss.transform.Find("Visual").GetComponent<SpriteRenderer>();

        // A hit flashes the visual to (1, 1, 0.4); it is white again 30 frames later.
        Assert.True(midBoss.TakeDamage(1));
        Assert.Equal(new Color(1f, 1f, 0.4f, 1f), visual.color);
        Play.Seconds(0.5f);
        Assert.Equal(Color.white, visual.color);

        // At 2 HP left the visual blinks, and over 15 frames exactly white and red must be seen.
        midBoss.TakeDamage(midBoss.CurrentHitPoint - 2);
        var colors = new HashSet<Color>();
        for (int i = 0; i < 15; i++)
        {
            EngineHost.Step(1);
            colors.Add(visual.color);
        }

        Assert.Equal(new HashSet<Color> { Color.white, Color.red }, colors);

        // C starts a burst. After 60 frames, up to 120 more run until the mid boss has bullets
        // out.
        EngineHost.Press(KeyCode.C);
        Play.Seconds(1f);
        for (int i = 0; i < 120 && EnemyBullets().Count == 0; i++)
        {
            EngineHost.Step(1);
        }

        int bullets = EnemyBullets().Count;
        int score = Play.Get<ScoreManager>().CurrentScore;
        // A kill during the burst scores base 3000 × multiplier 2 = 6000, plus 60 per cleared
        // bullet. With 8 bullets, for example, the score rises by 6000 + 480.
        midBoss.TakeDamage(2);

        Assert.True(Play.Logged("Base: 3000, Bonus: 0, BaseTotal: 3000, Multiplier: 2, Total: 6000"));
        Assert.True(bullets > 0);
        Assert.Empty(EnemyBullets());
        Assert.Equal(score + 6000 + 60 * bullets, Play.Get<ScoreManager>().CurrentScore);
        Assert.Equal("se_destroy_medium", EngineHost.Sounds.Last());
        Assert.Contains(Object.FindObjectsByType<SmallScoreText>(FindObjectsInactive.Exclude, FindObjectsSortMode.None),
            text => text.GetComponent<TMPro.TMP_Text>().text == "+6000");
        Assert.NotEmpty(Object.FindObjectsByType<ExplosionEffect>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));
        // Four frames after the kill, the screen flash image must still be partly visible.
        EngineHost.Step(4);
        Assert.True(GameObject.Find("FlashImage").GetComponent<Image>().color.a > 0f);
    }

    [Fact]
    public void Job11_AnEnemyBulletCostsALifeWithEffectAndSoundThenTheShipRespawnsBlinkingAndInvincible()
    {
        Play.StartGame();
        Play.Get<SpawnManager>().SetSpawningEnabled(false);
        PlayerHealth health = Play.Get<PlayerHealth>();
        SpriteRenderer visual = health.transform.Find("Visual").GetComponent<SpriteRenderer>();
        // A bullet starts one unit above the ship heading down. The loop runs up to 30 frames
        // until the ship is defeated.
        EnemyBullet bullet = Play.Get<EnemyBulletPool>().Spawn(health.transform.position + Vector3.up, Vector3.down, 6f);
        for (int i = 0; i < 30 && !health.IsDefeated; i++)
        {
            EngineHost.Step(1);
        }

        // Lives fall from 2 to 1 and the bullet is returned. The ship must be hidden and
        // uncontrollable, with the hit sound and effect present.
        Assert.Equal(1, health.CurrentLives);
        Assert.False(bullet.gameObject.activeSelf);
        Assert.False(visual.enabled);
        Assert.False(Play.Get<PlayerController>().CanControl);
        Assert.Contains("se_player_hit", EngineHost.Sounds);
        Assert.NotEmpty(Object.FindObjectsByType<PlayerHitEffect>(FindObjectsInactive.Exclude, FindObjectsSortMode.None));

        // After 63 frames the ship is back at (5, -8), invincible and blinking, so 12 frames must
        // show both visible and hidden states. 72 frames later invincibility is over and the ship
        // is shown.
        Play.Seconds(1.05f);
        Assert.False(health.IsDefeated);
        Assert.True(health.IsInvincible);
        Assert.Equal(new Vector3(5f, -8f, 0f), health.transform.position);
        var shown = new HashSet<bool>();
        for (int i = 0; i < 12; i++)
        {
            EngineHost.Step(1);
            shown.Add(visual.enabled);
        }

        Assert.Equal(2, shown.Count);
        Play.Seconds(1.2f);
        Assert.False(health.IsInvincible);
        Assert.True(visual.enabled);
    }

    [Fact]
    public void ReusedBulletsAndFirstPlayedEffectsStartFromTheirPrefabValues()
    {
        Play.StartGame();
        Play.Get<SpawnManager>().SetSpawningEnabled(false);
        // The bullet is spawned with 3 and then relaunched without that value. It must still fall
        // from y 8 to y 3 in 30 frames, as the prefab makes it move.
        EnemyBullet bullet = Play.Get<EnemyBulletPool>().Spawn(new Vector3(0f, 8f, 0f), Vector3.down, 3f);
        bullet.gameObject.SetActive(false);
        bullet.Launch(new Vector3(0f, 8f, 0f), Vector3.down);
        Play.Seconds(0.5f);
        Assert.Equal(3f, bullet.transform.position.y, 3);

        // Each effect is cloned from an inactive prefab at scale 2 and played before its Awake.
        // One frame later the explosion must be at scale 1 and the hit effect still at 2.
        ExplosionEffect explosion = Object.Instantiate(InactivePrefab<ExplosionEffect>());
        explosion.Play(Vector3.zero);
        HitEffect hit = Object.Instantiate(InactivePrefab<HitEffect>());
        hit.Play(Vector3.zero);
        EngineHost.Step(1);
        Assert.Equal(1f, explosion.transform.localScale.x, 3);
        Assert.Equal(2f, hit.transform.localScale.x, 3);
    }

    [Fact]
    public void EnemyRefusesDamageWhileSpawnInvincibleNonPositiveOrDestroyedAndTheSpeedKillBonusEndsAtTheFrameLimit()
    {
        StartInvincible();
        ScoreManager score = Play.Get<ScoreManager>();
        Until(1f);
        Enemy zka = Active("ZKA");
        // ZKA refuses damage right after spawn. 15 frames later zero and negative damage are still
        // refused, leaving its 3 hit points.
        Assert.False(zka.TakeDamage(1));
        Play.Seconds(0.25f);
        Assert.False(zka.TakeDamage(0));
        Assert.False(zka.TakeDamage(-2));
        Assert.Equal(3, zka.CurrentHitPoint);

        int before = score.CurrentScore;
        // The speed kill bonus is floor(100 × (1 − frames alive / 180)). At 60 frames that gives
        // floor(66.7) = 66, so the score gains 100 + 66.
        int bonus = Mathf.FloorToInt(100 * (1f - zka.AliveFrames / 180f));
        Assert.True(zka.TakeDamage(5));
        // Once destroyed, the enemy refuses any further damage.
        Assert.False(zka.TakeDamage(1));
        Assert.True(bonus > 0);
        Assert.Equal(before + 100 + bonus, score.CurrentScore);

        Until(2.5f);
        Enemy late = Active("ZKA2");
        // ZKA2 is killed after at least 180 frames alive, so the bonus is gone and only its 150
        // points are added.
        Play.Seconds(3f);
        before = score.CurrentScore;
        late.TakeDamage(late.CurrentHitPoint);
        Assert.Equal(before + 150, score.CurrentScore);
    }

    [Fact]
    public void NormalEntryDueWhileTheMidBossLivesIsSkippedAndNotSpawnedAfterItsDefeat()
    {
        StartInvincible();
        Until(12.6f);
        Assert.True(Play.Logged("Skipped Normal enemy spawn because MidBoss is active. Enemy: CHB"));

        Enemy midBoss = Active("MIDBOSS");
        // Killing the mid boss clears IsMidBossActive at once. Even so, the skipped CHB must not
        // be spawned later.
        midBoss.TakeDamage(midBoss.CurrentHitPoint);
        Assert.False(Play.Get<SpawnManager>().IsMidBossActive);
        Until(15f);

        Assert.Null(Active("CHB"));
        Assert.False(Play.Logged("Spawned Enemy from Pool: CHB"));
    }

    [Fact]
    public void AimAtPlayerHeadsForTheShipWhileFixedDirectionKeepsStraightDown()
    {
        StartInvincible();
        Transform ship = Play.Get<PlayerController>().transform;
        // Holding left takes the ship to x = -2 by 2.3 s. The aimed bullet's next one-frame step
        // must point at the ship to two decimals.
        EngineHost.Hold(KeyCode.LeftArrow);
        Until(2.3f);
        EnemyBullet aimed = EnemyBullets().Single();
        Vector3 from = aimed.transform.position;
        EngineHost.Step(1);
        Vector3 heading = (aimed.transform.position - from).normalized;
        Vector3 toShip = (ship.position - from).normalized;
        Assert.Equal(-2f, ship.position.x);
        Assert.Equal(toShip.x, heading.x, 2);
        Assert.Equal(toShip.y, heading.y, 2);

        // At 3.6 s the three needles of the fixed-direction fan are centred on x = 5, with the
        // outer two mirrored about it.
        Until(3.6f);
        List<Vector3> fixedFan = EnemyBullets().Where(bullet => SpriteOf(bullet) == "enemy_bullet_needle")
            .Select(bullet => bullet.transform.position).OrderBy(position => position.x).ToList();
        Assert.Equal(3, fixedFan.Count);
        Assert.Equal(5f, fixedFan[1].x, 3);
        Assert.Equal(5f - fixedFan[0].x, fixedFan[2].x - 5f, 3);
    }

    [Fact]
    public void PlayerIgnoresHitsWhileDefeatedInvincibleOrNotPlayingAfterAnEnemyBodyHit()
    {
        Play.StartGame();
        Play.Get<SpawnManager>().SetSpawningEnabled(false);
        PlayerHealth health = Play.Get<PlayerHealth>();
        EnemyPool pool = Object.FindObjectsByType<EnemyPool>(FindObjectsInactive.Include, FindObjectsSortMode.None)
            .First(candidate => candidate.name == "EnemyPool_ZKA");
        // An enemy placed on the ship costs one life through body contact within two frames.
        pool.Spawn(health.transform.position, Quaternion.identity);
        EngineHost.Step(2);
        Assert.True(Play.Logged("Player hit by enemy body."));
        Assert.Equal(1, health.CurrentLives);

        // A hit is refused and logged in each of three cases: while defeated, while invincible
        // after respawn, and outside Playing. Lives therefore stay at 1.
        Assert.False(health.TryTakeHit("enemy bullet"));
        Play.Seconds(1.1f);
        Assert.True(health.IsInvincible);
        Assert.False(health.TryTakeHit("enemy bullet"));
        Play.Seconds(1.2f);
        Assert.False(health.IsInvincible);
        Play.Get<GameStateManager>().ChangeToStageClear();
        Assert.False(health.TryTakeHit("enemy bullet"));

        Assert.Equal(1, health.CurrentLives);
        Assert.True(Play.Logged("Player ignored hit because already defeated."));
        Assert.True(Play.Logged("Player ignored hit because invincible."));
        Assert.True(Play.Logged("Player ignored hit because current state is not Playing."));
    }

    [Fact]
    public void WithTwoLivesTheThirdHitRequestsGameOverInsteadOfARespawn()
    {
        Play.StartGame();
        Play.Get<SpawnManager>().SetSpawningEnabled(false);
        PlayerHealth health = Play.Get<PlayerHealth>();
        // Two hits with 138-frame waits take lives from 2 to 0 while play continues. The third hit
        // requests game over at once, and only two respawns are ever logged.
        Assert.True(health.TryTakeHit("test"));
        Play.Seconds(2.3f);
        Assert.True(health.TryTakeHit("test"));
        Play.Seconds(2.3f);
        Assert.Equal(0, health.CurrentLives);
        Assert.Equal(GameState.Playing, Play.State);

        Assert.True(health.TryTakeHit("test"));
        Assert.True(health.IsGameOverRequested);
        Assert.Equal(GameState.GameOver, Play.State);
        Play.Seconds(1.5f);
        Assert.True(health.IsDefeated);
        Assert.Equal(2, EngineHost.Log.Count(line => line.Contains("Player respawned")));
    }
}
