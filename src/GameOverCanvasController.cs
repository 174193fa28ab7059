/*
 * This fades in a game-over panel that shows the current score and the high score, and toggles a
 * new-record label. Show activates the panel, fills the texts and starts the fade; HideImmediate
 * stops any fade, zeroes alpha and deactivates the panel. Show also submits the score through
 * UpdateHighScoreIfNeeded, so each call can change the stored high score. The running fade is
 * tracked so it can be stopped before a restart.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class GameOverCanvasController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI highScoreText;
    [SerializeField] private TextMeshProUGUI newRecordText;
    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private HighScoreManager highScoreManager;

    [Header("Fade")]
    [SerializeField] private float fadeInSeconds = 1f;

    private Coroutine fadeCoroutine;

    private void Reset()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Awake()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        if (scoreManager == null)
        {
            scoreManager = FindFirstObjectByType<ScoreManager>();
        }

        if (highScoreManager == null)
        {
            highScoreManager = FindFirstObjectByType<HighScoreManager>();
        }
    }

    public void Show()
    {
        StopFadeIfNeeded();

        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);
        UpdateTexts();

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
            fadeCoroutine = StartCoroutine(FadeInRoutine());
        }
    }

    public void HideImmediate()
    {
        StopFadeIfNeeded();

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
        }

        gameObject.SetActive(false);
    }

    private void UpdateTexts()
    {
        int currentScore = 0;

        if (scoreManager != null)
        {
            currentScore = scoreManager.CurrentScore;
        }

        bool isNewRecord = false;
        // This value is used when no HighScoreManager is found. In that case the new-record label
        // stays hidden.
        int displayHighScore = HighScoreManager.DefaultHighScore;

        if (highScoreManager != null)
        {
            // This must run before CurrentHighScore is read, so the displayed high score already
            // includes a record set by this run.
            isNewRecord = highScoreManager.UpdateHighScoreIfNeeded(currentScore);
            displayHighScore = highScoreManager.CurrentHighScore;
        }

        if (scoreText != null)
        {
            // "D9" pads the score to nine digits, so 1234 is shown as "SCORE    000001234".
            scoreText.text = "SCORE    " + currentScore.ToString("D9");
        }

        if (highScoreText != null)
        {
            highScoreText.text = "HI SCORE " + displayHighScore.ToString("D9");
        }

        if (newRecordText != null)
        {
            newRecordText.gameObject.SetActive(isNewRecord);
        }
    }

    private IEnumerator FadeInRoutine()
    {
        if (canvasGroup == null)
        {
            yield break;
        }

        float elapsed = 0f;

        // If fadeInSeconds is zero or less, the loop is skipped and alpha jumps straight to 1.
        while (elapsed < fadeInSeconds)
        {
            elapsed += Time.deltaTime;

            float t = Mathf.Clamp01(elapsed / fadeInSeconds);
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, t);

            yield return null;
        }

        canvasGroup.alpha = 1f;
        // Clearing the handle keeps StopFadeIfNeeded from acting on a finished coroutine.
        fadeCoroutine = null;
    }

    private void StopFadeIfNeeded()
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
    }
}
