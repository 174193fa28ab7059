/*
 * This shows the active burst mode as "BA" or "SBA" followed by the remaining seconds. It
 * refreshes whenever the manager raises ModeChanged or RemainingTimeChanged. Both handlers ignore
 * their arguments and re-read the manager, so the text follows its current state. When the mode is
 * None, the text is disabled or blanked depending on hideWhenInactive. Subscribe and unsubscribe
 * are paired in OnEnable and OnDisable through the recorded manager instance.
 */
using TMPro;
using UnityEngine;

public class HudBurstModeDisplay : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private BurstAttackManager burstAttackManager;
    [SerializeField] private TextMeshProUGUI modeText;

    [Header("Display")]
    [SerializeField] private bool hideWhenInactive = true;

    private BurstAttackManager subscribedBurstAttackManager;

    private void Awake()
    {
        if (modeText == null)
        {
            modeText = GetComponent<TextMeshProUGUI>();
        }

        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }
    }

    private void OnEnable()
    {
        SubscribeBurstAttackManager();
        RefreshDisplay();
    }

    private void OnDisable()
    {
        UnsubscribeBurstAttackManager();
    }

    private void SubscribeBurstAttackManager()
    {
        if (burstAttackManager == null)
        {
            Debug.LogWarning("BurstAttackManager is not found. HudBurstModeDisplay cannot subscribe.");
            SetVisible(false);
            return;
        }

        subscribedBurstAttackManager = burstAttackManager;
        subscribedBurstAttackManager.ModeChanged += OnModeChanged;
        subscribedBurstAttackManager.RemainingTimeChanged += OnRemainingTimeChanged;
    }

    private void UnsubscribeBurstAttackManager()
    {
        if (subscribedBurstAttackManager == null)
        {
            return;
        }

        subscribedBurstAttackManager.ModeChanged -= OnModeChanged;
        subscribedBurstAttackManager.RemainingTimeChanged -= OnRemainingTimeChanged;
        subscribedBurstAttackManager = null;
    }

    private void OnModeChanged(BurstAttackMode mode)
    {
        RefreshDisplay();
    }

    private void OnRemainingTimeChanged(float remainingTime)
    {
        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        if (modeText == null)
        {
            Debug.LogWarning("Mode Text is not assigned to HudBurstModeDisplay.");
            return;
        }

        if (burstAttackManager == null)
        {
            SetVisible(false);
            return;
        }

        BurstAttackMode mode = burstAttackManager.CurrentMode;

        if (mode == BurstAttackMode.None)
        {
            if (hideWhenInactive)
            {
                SetVisible(false);
            }
            else
            {
                SetVisible(true);
                // The text stays enabled but empty when hideWhenInactive is off.
                modeText.text = "";
            }

            return;
        }

        SetVisible(true);

        string modeLabel = GetModeLabel(mode);
        // Rounding up means that, for example, 4.3 s shows as "05" and 0.2 s still shows as "01".
        int remainingSeconds = Mathf.CeilToInt(burstAttackManager.RemainingTimeSeconds);

        // The "00" format pads to two digits, and values of 100 or more keep all their digits.
        modeText.text = modeLabel + " " + remainingSeconds.ToString("00");
    }

    private string GetModeLabel(BurstAttackMode mode)
    {
        switch (mode)
        {
            case BurstAttackMode.BurstAttack:
                return "BA";

            case BurstAttackMode.SuperBurstAttack:
                return "SBA";

            default:
                return "";
        }
    }

    private void SetVisible(bool isVisible)
    {
        if (modeText == null)
        {
            return;
        }

        // Only the text component is toggled. The GameObject stays active, so the events keep
        // arriving and can show the text again.
        modeText.enabled = isVisible;
    }
}
