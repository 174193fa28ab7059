/*
 * This shows the player's lives as the prefix followed by the count, updated through
 * PlayerHealth.LivesChanged and set once on enable. Unlike the other HUD displays, playerHealth is
 * never searched for, so it must be assigned in the Inspector or the text is never written.
 */
using TMPro;
using UnityEngine;

public class HudLivesDisplay : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private PlayerHealth playerHealth;
    [SerializeField] private TextMeshProUGUI livesText;

    [Header("Display")]
    [SerializeField] private string prefix = "LIVES ";

    private void Awake()
    {
        if (livesText == null)
        {
            livesText = GetComponent<TextMeshProUGUI>();
        }
    }

    private void OnEnable()
    {
        if (playerHealth != null)
        {
            playerHealth.LivesChanged += UpdateLivesText;
            // The current value is pushed once here, because the event only reports later changes.
            UpdateLivesText(playerHealth.CurrentLives);
        }
    }

    private void OnDisable()
    {
        if (playerHealth != null)
        {
            playerHealth.LivesChanged -= UpdateLivesText;
        }
    }

    private void UpdateLivesText(int lives)
    {
        if (livesText == null)
        {
            return;
        }

        // Negative lives are shown as 0.
        int safeLives = Mathf.Max(0, lives);

        livesText.text = prefix + safeLives;
    }
}
