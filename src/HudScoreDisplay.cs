/*
 * This shows the score zero-padded to digitCount digits, updated through
 * ScoreManager.Instance.ScoreChanged. The subscription is made in Start, and OnDisable removes it.
 * Without a ScoreManager instance the text shows a padded zero.
 */
using TMPro;
using UnityEngine;

public class HudScoreDisplay : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private TextMeshProUGUI scoreText;

    [Header("Format")]
    [SerializeField] private string scorePrefix = "SCORE ";
    [SerializeField] private int digitCount = 9;

    private ScoreManager subscribedScoreManager;

    private void Start()
    {
        SubscribeScoreManager();
        RefreshScoreText();
    }

    private void OnDisable()
    {
        UnsubscribeScoreManager();
    }

    private void SubscribeScoreManager()
    {
        if (ScoreManager.Instance == null)
        {
            Debug.LogWarning("ScoreManager is not found. HudScoreDisplay cannot subscribe.");
            // This shows a padded zero so the text is not left at its scene default.
            UpdateScoreText(0);
            return;
        }

        // The instance is recorded so OnDisable unsubscribes from the same object even if Instance
        // changes.
        subscribedScoreManager = ScoreManager.Instance;
        subscribedScoreManager.ScoreChanged += UpdateScoreText;
    }

    private void UnsubscribeScoreManager()
    {
        if (subscribedScoreManager == null)
        {
            return;
        }

        subscribedScoreManager.ScoreChanged -= UpdateScoreText;
        subscribedScoreManager = null;
    }

    private void RefreshScoreText()
    {
        if (ScoreManager.Instance == null)
        {
            UpdateScoreText(0);
            return;
        }

        UpdateScoreText(ScoreManager.Instance.CurrentScore);
    }

    private void UpdateScoreText(int score)
    {
        if (scoreText == null)
        {
            Debug.LogWarning("Score Text is not assigned to HudScoreDisplay.");
            return;
        }

        // For example, with digitCount 9 a score of 4200 becomes "SCORE 000004200". Scores longer
        // than digitCount keep all their digits.
        scoreText.text =
            scorePrefix +
            score.ToString("D" + digitCount);
    }
}
