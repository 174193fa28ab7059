/*
 * Keeps the running score in a single instance; AddScore and ResetScore change it and raise
 * ScoreChanged with the new total so listeners can follow every change.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイ中のスコアを管理する。
/// 敵を倒したときなどにAddScoreを呼び出し、スコア表示へ反映する。
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; private set; }

    [Header("Score")]
    [SerializeField] private int currentScore = 0;

    /// <summary>
    /// 現在のスコアを返す。
    /// </summary>
    public int CurrentScore
    {
        get
        {
            return currentScore;
        }
    }

    /// <summary>
    /// スコアが変更されたときに現在のスコアを通知する。
    /// GameplayScreenBinderからハイスコア判定に使用する。
    /// </summary>
    public event Action<int> ScoreChanged;

    private void Awake()
    {
        // The first instance to wake keeps Instance, and a later duplicate destroys its whole
        // GameObject.
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("Duplicate ScoreManager was found. Destroying this GameObject.");
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// スコアを加算する。
    /// 不正な値や0以下の値は無視する。
    /// </summary>
    public void AddScore(int score)
    {
        // Zero and negative amounts return before the event, so listeners hear only about real
        // increases.
        if (score <= 0)
        {
            return;
        }

        currentScore += score;
        ScoreChanged?.Invoke(currentScore);

        Debug.Log(string.Format("Score Added: {0}, Current Score: {1}", score, currentScore));
    }

    /// <summary>
    /// ゲーム開始時などにスコアをリセットする。
    /// </summary>
    public void ResetScore()
    {
        currentScore = 0;
        // The event fires on reset even when the score was already 0.
        ScoreChanged?.Invoke(currentScore);
        Debug.Log("Score Reset.");
    }

    private void OnValidate()
    {
        // Keeps an Inspector-edited score from going negative.
        if (currentScore < 0)
        {
            currentScore = 0;
        }
    }
}
