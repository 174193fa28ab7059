/*
 * Keeps one high score in PlayerPrefs under HighScoreKey: it is read in Awake, falling back to
 * DefaultHighScore when nothing is stored, and it is written and flushed with PlayerPrefs.Save
 * whenever it changes.
 */
using UnityEngine;

/// <summary>
/// ハイスコアの読み込み・保存を行う。
/// PlayerPrefsを使用して、Build後もローカル端末に保存する。
/// </summary>
public class HighScoreManager : MonoBehaviour
{
    public const string HighScoreKey = "PROJECT_S_HIGH_SCORE";
    public const int DefaultHighScore = 995000;

    /// <summary>
    /// 現在のハイスコア。
    /// </summary>
    public int CurrentHighScore { get; private set; }

    private void Awake()
    {
        LoadHighScore();
    }

    /// <summary>
    /// 保存済みのハイスコアを読み込む。
    /// 未保存の場合はDefaultHighScoreを使用する。
    /// </summary>
    public void LoadHighScore()
    {
        CurrentHighScore = PlayerPrefs.GetInt(HighScoreKey, DefaultHighScore);
    }

    /// <summary>
    /// 現在スコアがハイスコアを超えている場合だけ、ハイスコアを更新して保存する。
    /// 
    /// 戻り値:
    /// true = ハイスコア更新済み
    /// false = 更新不要
    /// </summary>
    public bool UpdateHighScoreIfNeeded(int score)
    {
        // A score equal to the current high score does not count; with the default 995000, only
        // 995001 or more is saved.
        if (score <= CurrentHighScore)
        {
            return false;
        }

        CurrentHighScore = score;
        PlayerPrefs.SetInt(HighScoreKey, CurrentHighScore);
        PlayerPrefs.Save();

        Debug.Log("High score updated: " + CurrentHighScore);
        return true;
    }

    /// <summary>
    /// デバッグ用。ハイスコアを標準値に戻す。
    /// </summary>
    public void ResetHighScoreForDebug()
    {
        CurrentHighScore = DefaultHighScore;
        PlayerPrefs.SetInt(HighScoreKey, CurrentHighScore);
        PlayerPrefs.Save();

        Debug.Log("High score reset: " + CurrentHighScore);
    }
}
