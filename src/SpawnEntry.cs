using System;
using UnityEngine;

/// <summary>
/// 一定経過時間で敵を出す設定データ
/// SpawnManagerがこのデータを読んで、指定時間になったら敵を生成する
/// 
/// 使い方
/// 1. StageSpawnData を作る
/// 2. SpawnEntries にこのデータを並べる
/// 3. SpawnTimeSeconds の時間になったら EnemyData の敵を出す
/// 
/// 例
/// 0.00秒 ZKC、X = -2
/// 0.00秒 ZKC、X = 0
/// 0.00秒 ZKC、X = 2
/// 1.00秒 ZKD、X = -3
/// 3.00秒 ZKD2、X = 0
/// 6.00秒 BOSS、X = 0
///
/// つまり
/// SpawnTimeSeconds = 敵を出す時間
/// EnemyData = 敵の種類
/// </summary>
[Serializable]
public class SpawnEntry
{
    [Header("Timing")]
    [SerializeField] private float spawnTimeSeconds;

    [Header("Enemy")]
    [SerializeField] private EnemyData enemyData;

    [Header("Position")]
    [SerializeField] private Vector2 spawnPosition = new Vector2(5f, 11f);

    [Header("Move Direction")]
    [SerializeField] private Vector2 moveDirection = Vector2.down;

    public float SpawnTimeSeconds => spawnTimeSeconds;
    public EnemyData EnemyData => enemyData;
    public Vector2 SpawnPosition => spawnPosition;
    /// <summary>
    /// Returns a unit vector built from the stored direction, so entry data only picks the heading
    /// and EnemyData.MoveSpeed alone sets the speed.
    /// </summary>
    public Vector2 MoveDirection => moveDirection.normalized;

    /// <summary>
    /// Inspector-only clamp: negative times become 0 so they fire on the first frame, and a zero
    /// direction falls back to down because normalizing zero gives zero and the enemy would not
    /// move.
    /// </summary>
    public void OnValidate()
    {
        if (spawnTimeSeconds < 0f)
        {
            spawnTimeSeconds = 0f;
        }

        if (moveDirection == Vector2.zero)
        {
            moveDirection = Vector2.down;
        }
    }
}
