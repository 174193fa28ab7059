/*
 * Keeps a growing set of reusable Enemy instances parented under this object. Awake builds an
 * inactive initial batch from the prefab, GetEnemy returns the first inactive one or creates
 * another, and Spawn positions and activates it. Being inactive in the hierarchy is the only
 * marker of a free enemy.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyPool : MonoBehaviour
{
    [Header("Pool Settings")]
    [SerializeField] private Enemy enemyPrefab;
    [SerializeField] private int initialPoolSize = 10;

    /// <summary>
    /// Only grows; disabled enemies stay listed for reuse.
    /// </summary>
    private readonly List<Enemy> enemies = new List<Enemy>();

    private void Awake()
    {
        CreateInitialPool();
    }

    private void CreateInitialPool()
    {
        if (enemyPrefab == null)
        {
            Debug.LogError("Enemy Prefab is not assigned to EnemyPool.");
            return;
        }

        // With no prefab this is skipped, and later calls to Instantiate would get no prefab.
        for (int i = 0; i < initialPoolSize; i++)
        {
            CreateEnemy();
        }
    }

    private Enemy CreateEnemy()
    {
        Enemy enemy = Instantiate(enemyPrefab, transform);
        // Starts inactive so the first scan treats it as free.
        enemy.gameObject.SetActive(false);

        enemies.Add(enemy);

        return enemy;
    }

    // 使用していない Enemy を取得する。足りなければ追加生成する。
    public Enemy GetEnemy()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            // Linear scan: the earliest free entry is reused first.
            if (!enemies[i].gameObject.activeInHierarchy)
            {
                return enemies[i];
            }
        }

        return CreateEnemy();
    }

    // 指定位置・向きで敵を有効化する。
    public Enemy Spawn(Vector3 position, Quaternion rotation)
    {
        Enemy enemy = GetEnemy();

        // Placed before activation so OnEnable code sees the spawn position.
        enemy.transform.SetPositionAndRotation(position, rotation);
        enemy.gameObject.SetActive(true);

        return enemy;
    }

    // 全ての敵を無効化する。ゲームオーバー時などで使用する。
    public void DeactivateAll()
    {
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null)
            {
                enemies[i].gameObject.SetActive(false);
            }
        }
    }

    // 現在有効になっている敵の数を返す。
    public int GetActiveCount()
    {
        int count = 0;

        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i].gameObject.activeInHierarchy)
            {
                count++;
            }
        }

        return count;
    }

    // プール内の敵の総数を返す。
    public int GetTotalCount()
    {
        return enemies.Count;
    }
}
