/*
 * This shows the remaining burst count as the prefix followed by the number. It subscribes to
 * RemainingBurstCountChanged in OnEnable and unsubscribes in OnDisable. Because that event only
 * fires on changes, it also sets the text once on enable. subscribedBurstAttackManager records the
 * instance actually subscribed to, so unsubscription targets that same instance.
 */
using TMPro;
using UnityEngine;

public class HudBurstDisplay : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private BurstAttackManager burstAttackManager;
    [SerializeField] private TextMeshProUGUI burstText;

    [Header("Display")]
    [SerializeField] private string prefix = "BURST ";

    private BurstAttackManager subscribedBurstAttackManager;

    private void Awake()
    {
        if (burstText == null)
        {
            burstText = GetComponent<TextMeshProUGUI>();
        }

        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }
    }

    private void OnEnable()
    {
        SubscribeBurstAttackManager();
        RefreshBurstText();
    }

    private void OnDisable()
    {
        UnsubscribeBurstAttackManager();
    }

    private void SubscribeBurstAttackManager()
    {
        if (burstAttackManager == null)
        {
            Debug.LogWarning("BurstAttackManager is not found. HudBurstDisplay cannot subscribe.");
            // Without a manager the display shows 0 rather than keeping stale text.
            UpdateBurstText(0);
            return;
        }

        subscribedBurstAttackManager = burstAttackManager;
        subscribedBurstAttackManager.RemainingBurstCountChanged += UpdateBurstText;
    }

    private void UnsubscribeBurstAttackManager()
    {
        if (subscribedBurstAttackManager == null)
        {
            return;
        }

        subscribedBurstAttackManager.RemainingBurstCountChanged -= UpdateBurstText;
        subscribedBurstAttackManager = null;
    }

    private void RefreshBurstText()
    {
        if (burstAttackManager == null)
        {
            UpdateBurstText(0);
            return;
        }

        UpdateBurstText(burstAttackManager.RemainingBurstCount);
    }

    private void UpdateBurstText(int remainingBurstCount)
    {
        if (burstText == null)
        {
            Debug.LogWarning("Burst Text is not assigned to HudBurstDisplay.");
            return;
        }

        // Negative counts are shown as 0, so -1 becomes "BURST 0".
        int safeRemainingBurstCount = Mathf.Max(0, remainingBurstCount);
        burstText.text = prefix + safeRemainingBurstCount;
    }
}
