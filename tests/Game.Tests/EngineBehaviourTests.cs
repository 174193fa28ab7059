/*
 * Checks engine-facing pieces one at a time: enemy pool reuse and growth, a player bullet damaging
 * an enemy, the high score round trip through the prefs file, and the display mode picker's window
 * button. Each test builds its own scene through Play. The scene gets a new temporary prefs file
 * unless a path is passed in.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class EngineBehaviourTests
{
    private static EnemyPool Pool(string name)
    {
        // Inactive pools are included in the search; the method returns null when no pool has that
        // name.
        foreach (EnemyPool pool in Object.FindObjectsByType<EnemyPool>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            if (pool.name == "EnemyPool_" + name)
            {
                return pool;
            }
        }

        return null;
    }

    [Fact]
    public void EnemyPoolSpawnsReusesAndEmpties()
    {
        Play.Build();
        EngineHost.Step(1);
        EnemyPool pool = Pool("ZKA");
        int total = pool.GetTotalCount();

        Enemy first = pool.Spawn(new Vector3(5f, 5f, 0f), Quaternion.identity);
        Assert.Equal(1, pool.GetActiveCount());
        Assert.True(first.gameObject.activeInHierarchy);

        // Deactivating the spawned enemy makes it free again, so the next Spawn must return the
        // same object without growing the pool.
        first.gameObject.SetActive(false);
        Enemy again = pool.Spawn(new Vector3(5f, 5f, 0f), Quaternion.identity);
        Assert.Same(first, again);
        Assert.Equal(total, pool.GetTotalCount());

        // One enemy is already active, so these total + 1 spawns need total + 2 objects, and the
        // pool must grow by two. For total = 10 that is 11 spawns and 12 objects.
        for (int i = 0; i <= total; i++)
        {
            pool.Spawn(new Vector3(i, 5f, 0f), Quaternion.identity);
        }

        Assert.Equal(total + 2, pool.GetTotalCount());
        pool.DeactivateAll();
        Assert.Equal(0, pool.GetActiveCount());
    }

    [Fact]
    public void PlayerBulletDamagesEnemyAndItsDefeatAddsScore()
    {
        Play.StartGame();
        Enemy enemy = Pool("ZKA").Spawn(new Vector3(0f, 4f, 0f), Quaternion.identity);
        Play.Seconds(1f);
        int hitPoints = enemy.CurrentHitPoint;
        var bullets = new List<PlayerBullet>();
        Assert.True(Play.Get<PlayerBulletPool>().TryGetBullets(1, bullets));
        PlayerBullet bullet = bullets[0];

        // Launched one unit below the enemy and heading up, the bullet must hit within ten frames
        // and remove exactly one hit point.
        bullet.Launch(enemy.transform.position + new Vector3(0f, -1f, 0f), Vector3.up, null);
        EngineHost.Step(10);

        Assert.Equal(hitPoints - 1, enemy.CurrentHitPoint);
        // The remaining hit points are removed one at a time, and the last one defeats the enemy.
        for (int i = 1; i < hitPoints; i++)
        {
            enemy.TakeDamage(1);
        }

        Assert.False(enemy.gameObject.activeInHierarchy);
        Assert.True(Play.Get<ScoreManager>().CurrentScore >= enemy.BaseScore);
    }

    [Fact]
    public void HighScoreIsSavedToTheFileAndReadBackButATieIsNot()
    {
        Play.Build();
        HighScoreManager manager = Play.Get<HighScoreManager>();
        Assert.Equal(HighScoreManager.DefaultHighScore, manager.CurrentHighScore);

        // A higher score is saved and returns true. The same value again is a tie and returns
        // false.
        Assert.True(manager.UpdateHighScoreIfNeeded(1000000));
        Assert.False(manager.UpdateHighScoreIfNeeded(1000000));
        Assert.Contains("1000000", File.ReadAllText(Play.PrefsPath));

        // Rebuilding with the same prefs path must read the saved score back.
        Play.Build(Play.PrefsPath);
        Assert.Equal(1000000, Play.Get<HighScoreManager>().CurrentHighScore);
    }

    [Fact]
    public void WindowButtonSetsTheResolutionThenShowsTheTitle()
    {
        Play.Build();
        EngineHost.Step(2);
        Assert.True(DisplayModeSelectController.IsSelectingDisplayMode);

        // Window800 must give an 800 by 640 window, not full screen, and replace the picker with
        // the title canvas.
        Assert.True(EngineHost.Click("Window800"));
        EngineHost.Step(3);

        Assert.Equal(800, Screen.width);
        Assert.Equal(640, Screen.height);
        Assert.False(Screen.fullScreen);
        Assert.False(DisplayModeSelectController.IsSelectingDisplayMode);
        Assert.NotNull(GameObject.Find("TitleCanvas"));
        Assert.Null(GameObject.Find("DisplayModeSelect"));
    }
}
