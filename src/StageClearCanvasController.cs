/*
 * Drives the stage-clear screen. Show activates it, fills the background and texts from the
 * current StageData, the ScoreManager and the StageClearBonusManager, then fades the CanvasGroup
 * alpha from 0 to 1. FadeOutThenHide fades from the current alpha down to 0 and then deactivates
 * the object. HideImmediate sets alpha to 0 and deactivates at once. Each of these entry points
 * first stops the stored fadeCoroutine, so fades never overlap, and each routine clears the field
 * when it finishes.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//StageClearCanvas の表示・非表示・StageData反映を管理する。
//StageClear画面の表示。
public class StageClearCanvasController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private TextMeshProUGUI stageClearTitleText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI stageClearTimeBonusText;

    [Header("Fallback")]
    [SerializeField] private int fallbackStageNumber = 1;

    [Header("Fade")]
    [SerializeField] private float fadeInSeconds = 1.0f;
    [SerializeField] private float fadeOutSeconds = 1.0f;

    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private Sprite fallbackStageClearBackground;

    [Header("Debug")]
    [SerializeField] private bool logStageDataApply = true;

    /// <summary>
    /// Holds the running fade so a later Show or hide can cancel it.
    /// </summary>
    private Coroutine fadeCoroutine;

    /// <summary>
    /// Runs when the component is added or reset in the Inspector, and fills the references from
    /// this object and its children.
    /// </summary>
    private void Reset()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // This searches the object itself first, then its children, and takes the first Image
        // found.
        backgroundImage = GetComponentInChildren<Image>();
    }

    private void Awake()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        
        if (backgroundImage == null)
        {
            backgroundImage = GetComponentInChildren<Image>();
        }

        if (scoreManager == null)
        {
            // The scene is searched only when no ScoreManager was assigned in the Inspector.
            scoreManager = FindFirstObjectByType<ScoreManager>();
        }
    }

    public void Show()
    {
        // A fade-out still running would otherwise deactivate the screen just after it has been
        // shown again.
        StopFadeIfNeeded();

        // The object must be active before StartCoroutine, because coroutines cannot start on an
        // inactive GameObject.
        gameObject.SetActive(true);

        ApplyStageDataView();
        UpdateTexts();

        if (canvasGroup != null)
        {
            // Alpha starts at 0 so the freshly filled screen rises from invisible instead of
            // showing at full opacity.
            canvasGroup.alpha = 0f;
        }

        fadeCoroutine = StartCoroutine(FadeInRoutine());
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

    public void FadeOutThenHide()
    {
        StopFadeIfNeeded();

        //フェードアウト中に表示を見やすくするためActiveを維持する。
        gameObject.SetActive(true);
        fadeCoroutine = StartCoroutine(FadeOutRoutine());
    }

    private IEnumerator FadeInRoutine()
    {
        if (canvasGroup == null)
        {
            yield break;
        }

        float elapsed = 0f;

        // With fadeInSeconds at 0 the loop is skipped and alpha goes straight to 1. With 1 second
        // at 60 fps it takes about 60 steps.
        while (elapsed < fadeInSeconds)
        {
            elapsed += Time.deltaTime;

            // Division by fadeInSeconds is reached only while fadeInSeconds > elapsed ≥ 0, so it
            // is never by zero. Clamp01 caps the last step's overshoot at 1.
            float progress = Mathf.Clamp01(elapsed / fadeInSeconds);
            canvasGroup.alpha = Mathf.Lerp(0f, 1f, progress);

            yield return null;
        }

        // Sets the exact end value, since the last Lerp step may have stopped short of it.
        canvasGroup.alpha = 1f;
        fadeCoroutine = null;
    }

    private IEnumerator FadeOutRoutine()
    {
        if (canvasGroup == null)
        {
            // Without a CanvasGroup there is nothing to fade, so the screen is hidden at once.
            gameObject.SetActive(false);
            yield break;
        }

        float elapsed = 0f;
        // Starting from the current alpha lets a fade-out that interrupts a fade-in continue down
        // from its level. For example, 0.4 falls to 0 instead of jumping to 1 first.
        float startAlpha = canvasGroup.alpha;

        while (elapsed < fadeOutSeconds)
        {
            elapsed += Time.deltaTime;

            float progress = Mathf.Clamp01(elapsed / fadeOutSeconds);
            canvasGroup.alpha = Mathf.Lerp(startAlpha, 0f, progress);

            yield return null;
        }

        canvasGroup.alpha = 0f;
        gameObject.SetActive(false);
        fadeCoroutine = null;
    }

    /// <summary>
    /// 現在Stage用のStageClear背景画像を反映する。
    /// </summary>
    private void ApplyStageDataView()
    {
        StageData currentStageData = GetCurrentStageData();

        if (backgroundImage != null)
        {
            // The order of choice is the StageData sprite, then the fallback sprite. If both are
            // null, the image keeps whatever sprite it already has.
            Sprite targetSprite = fallbackStageClearBackground;

            if (currentStageData != null)
            {
                if (currentStageData.StageClearBackground != null)
                {
                    targetSprite = currentStageData.StageClearBackground;
                }
            }

            if (targetSprite != null)
            {
                backgroundImage.sprite = targetSprite;
            }
        }

        if (logStageDataApply)
        {
            if (currentStageData != null)
            {
                Debug.Log($"StageClearCanvasController applied StageData. Stage: {currentStageData.StageName}, Stage Number: {currentStageData.StageNumber}");
            }
            else
            {
                Debug.LogWarning("StageClearCanvasController could not find CurrentStageData. Fallback values were used.");
            }
        }
    }

    private void UpdateTexts()
    {
        int currentStageNumber = GetCurrentStageNumber();

        if (stageClearTitleText != null)
        {
            stageClearTitleText.text = $"STAGE {currentStageNumber} CLEAR";
        }

        if (scoreText != null)
        {
            int currentScoreValue = 0;
            
            if (scoreManager != null)
            {
                currentScoreValue = scoreManager.CurrentScore;
            }
            
            // The score is padded to nine digits, so 1234 shows as "SCORE 000001234". Without a
            // ScoreManager it shows zeros.
            scoreText.text = $"SCORE {currentScoreValue:000000000}";
        }

        int timeBonus = 0;
        
        if (StageClearBonusManager.Instance != null)
        {
            timeBonus = StageClearBonusManager.Instance.LastTimeBonus;
        }
        
        if (stageClearTimeBonusText != null)
        {
            // The bonus is padded to six digits and is 0 when no StageClearBonusManager instance
            // exists.
            stageClearTimeBonusText.text = $"TIME BONUS {timeBonus:000000}";
        }
    }

    private StageData GetCurrentStageData()
    {
        if (StageManager.Instance == null)
        {
            return null;
        }

        return StageManager.Instance.CurrentStageData;
    }

    private int GetCurrentStageNumber()
    {
        StageData currentStageData = GetCurrentStageData();

        if (currentStageData == null)
        {
            // The Max guard keeps the title at stage 1 or above even if the serialized value was
            // set below 1 outside OnValidate.
            return Mathf.Max(1, fallbackStageNumber);
        }

        return currentStageData.StageNumber;
    }

    private void StopFadeIfNeeded()
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;
        }
    }

    private void OnValidate()
    {
        // Clamps the Inspector values so the fallback stage is at least 1 and the fade durations
        // are never negative.
        if (fallbackStageNumber < 1)
        {
            fallbackStageNumber = 1;
        }

        if (fadeInSeconds < 0f)
        {
            fadeInSeconds = 0f;
        }

        if (fadeOutSeconds < 0f)
        {
            fadeOutSeconds = 0f;
        }
    }
}
