/*
 * Drives a SpriteRenderer's color for two effects: a one-shot hit flash that runs as a coroutine,
 * and a repeating low-HP blink that advances in Update. Both effects switch the renderer between a
 * flash color and originalColor, which is read from the renderer on Awake and on each OnEnable.
 * While damageFlashCoroutine is non-null the hit flash is running and the blink is paused. Turning
 * the low-HP state on stops the hit flash, and while that state is on no new hit flash starts.
 * OnDisable and StopAllFlash clear both effects and restore originalColor.
 */
using UnityEngine;

/// <summary>
/// 敵の点滅演出を管理する。
/// OnEnable で表示色を元に戻し、OnDisable では演出を停止して表示色を元に戻す。
/// 演出専用のため、HPや敵破壊の本体処理は持たない。
///
/// 【Inspector】
/// [Damage Flash]
///   damageFlashEnabled         : 被弾時 白 ON/OFF
///   damageFlashColor           : 被弾時 色
///   damageFlashDurationFrames  : 被弾時 再生時間
///   damageFlashIntervalFrames  : 被弾時 明滅間隔
///
/// [Low HP Flash]
///   lowHpFlashEnabled          : HP低下時 赤 ON/OFF
///   lowHpFlashThresholdRatio   : 開始しきい値
///   lowHpFlashColor            : 低HP時 色
///   lowHpFlashIntervalFrames   : 低HP時 明滅間隔
///
/// 【使い方】
/// Enemy から Configure と UpdateHpRatio / PlayDamageFlash を呼び出す。
/// </summary>
public class EnemyDamageFlashController : MonoBehaviour
{
    /// <summary>
    /// These are Inspector defaults; Configure overwrites all eight values below with clamped
    /// copies.
    /// </summary>
    [Header("Damage Flash")]
    [SerializeField] private bool damageFlashEnabled = true;
    [SerializeField] private Color damageFlashColor = Color.white;
    [SerializeField] private int damageFlashDurationFrames = 12;
    [SerializeField] private int damageFlashIntervalFrames = 2;

    [Header("Low HP Flash")]
    [SerializeField] private bool lowHpFlashEnabled = true;
    [SerializeField, Range(0.01f, 1f)] private float lowHpFlashThresholdRatio = 0.1f;
    [SerializeField] private Color lowHpFlashColor = Color.red;
    [SerializeField] private int lowHpFlashIntervalFrames = 6;

    [Header("References")]
    [SerializeField] private SpriteRenderer targetRenderer;

    /// <summary>
    /// ResetVisualColor restores this color. It is read from the renderer so that a tinted sprite
    /// keeps its tint, and it falls back to white when no renderer is found.
    /// </summary>
    private Color originalColor = Color.white;
    /// <summary>
    /// This is the busy flag for the hit flash, checked by PlayDamageFlash and UpdateLowHpFlash, so
    /// it must be cleared wherever the coroutine finishes or is stopped.
    /// </summary>
    private Coroutine damageFlashCoroutine;
    private bool lowHpActive;
    /// <summary>
    /// Counts Update calls since the last blink toggle; it is reset to 0 whenever the low-HP state
    /// changes.
    /// </summary>
    private int lowHpFlashFrameCounter;
    private bool lowHpFlashColorOn;

    /// <summary>
    /// Enemy から敵の被弾演出・低HP演出設定を適用する。
    /// </summary>
    public void Configure(
        bool newDamageFlashEnabled,
        Color newDamageFlashColor,
        int newDamageFlashDurationFrames,
        int newDamageFlashIntervalFrames,
        bool newLowHpFlashEnabled,
        float newLowHpFlashThresholdRatio,
        Color newLowHpFlashColor,
        int newLowHpFlashIntervalFrames)
    {
        damageFlashEnabled = newDamageFlashEnabled;
        damageFlashColor = newDamageFlashColor;
        // Durations and intervals are kept at 1 or more so that the coroutine's division and the
        // blink's counter check never see 0 or a negative value.
        damageFlashDurationFrames = Mathf.Max(1, newDamageFlashDurationFrames);
        damageFlashIntervalFrames = Mathf.Max(1, newDamageFlashIntervalFrames);

        lowHpFlashEnabled = newLowHpFlashEnabled;
        lowHpFlashThresholdRatio = Mathf.Clamp(newLowHpFlashThresholdRatio, 0.01f, 1f);
        lowHpFlashColor = newLowHpFlashColor;
        lowHpFlashIntervalFrames = Mathf.Max(1, newLowHpFlashIntervalFrames);

        // Clears the low-HP state so that the next UpdateHpRatio call evaluates it again; a hit
        // flash that is already running is not stopped here.
        lowHpActive = false;
        lowHpFlashFrameCounter = 0;
        lowHpFlashColorOn = false;

        ResetVisualColor();
    }

    /// <summary>
    /// 敵の参照を確実に取得する。
    /// </summary>
    private void Awake()
    {
        AssignRendererIfNeeded();
        // Awake runs before the first OnEnable, so on first activation the color is captured
        // twice; on a later re-enable, OnEnable captures it after OnDisable has already restored
        // originalColor.
        StoreOriginalColor();
        ResetVisualColor();
    }

    /// <summary>
    /// プール再利用時に表示色と演出状態を初期化する。
    /// </summary>
    private void OnEnable()
    {
        AssignRendererIfNeeded();
        StoreOriginalColor();

        lowHpActive = false;
        lowHpFlashFrameCounter = 0;
        lowHpFlashColorOn = false;

        ResetVisualColor();
    }

    /// <summary>
    /// 非アクティブ化時は演出を停止して通常色へ戻す。
    /// </summary>
    private void OnDisable()
    {
        StopAllFlash();
    }

    /// <summary>
    /// 低HP点滅を毎フレーム進める。
    /// </summary>
    private void Update()
    {
        UpdateLowHpFlash();
    }

    /// <summary>
    /// 被弾白点滅を再生する。
    /// 低HP点滅中や白点滅の再生中は再生しない。
    /// </summary>
    public void PlayDamageFlash()
    {
        if (!damageFlashEnabled)
        {
            return;
        }

        if (targetRenderer == null)
        {
            return;
        }

        // A hit during the low-HP blink or during a running flash is dropped; it is not queued,
        // and it does not restart the flash.
        if (lowHpActive)
        {
            return;
        }

        if (damageFlashCoroutine != null)
        {
            return;
        }

        damageFlashCoroutine = StartCoroutine(PlayDamageFlashCoroutine());
    }

    /// <summary>
    /// HP割合から低HP状態を更新する。
    /// </summary>
    public void UpdateHpRatio(int currentHp, int maxHp)
    {
        // A max HP of 0 or less gives no ratio, so the blink is switched off.
        if (maxHp <= 0)
        {
            SetLowHpActive(false);
            return;
        }

        // Float division turns integer HP into a fraction: 1 of 10 HP gives 0.1, which is at or
        // below the default threshold of 0.1, so the blink turns on; 0 or negative HP also counts
        // as low.
        bool active = (float)currentHp / maxHp <= lowHpFlashThresholdRatio;
        SetLowHpActive(active);
    }

    /// <summary>
    /// 低HP点滅のON/OFFを切り替える。
    /// </summary>
    public void SetLowHpActive(bool active)
    {
        // With the blink disabled, every request becomes off, which also stops a blink that was
        // already on.
        if (!lowHpFlashEnabled)
        {
            active = false;
        }

        // Repeated calls with an unchanged state return here, so calling UpdateHpRatio on each hit
        // does not restart the blink timing.
        if (lowHpActive == active)
        {
            return;
        }

        lowHpActive = active;
        lowHpFlashFrameCounter = 0;
        lowHpFlashColorOn = false;

        if (lowHpActive)
        {
            // The hit flash is cancelled mid-play, and the flag is cleared here because a stopped
            // coroutine never reaches its own cleanup.
            if (damageFlashCoroutine != null)
            {
                StopCoroutine(damageFlashCoroutine);
                damageFlashCoroutine = null;
            }

            ResetVisualColor();
        }
        else
        {
            ResetVisualColor();
        }
    }

    /// <summary>
    /// 演出を停止して、表示色を通常色へ戻す。
    /// </summary>
    public void StopAllFlash()
    {
        if (damageFlashCoroutine != null)
        {
            StopCoroutine(damageFlashCoroutine);
            damageFlashCoroutine = null;
        }

        lowHpActive = false;
        lowHpFlashFrameCounter = 0;
        lowHpFlashColorOn = false;

        ResetVisualColor();
    }

    /// <summary>
    /// 被弾白点滅を再生する。
    /// 明滅周期・時間を Inspector から設定する。
    /// </summary>
    private System.Collections.IEnumerator PlayDamageFlashCoroutine()
    {
        // Both settings are read once, so a Configure call during playback does not change the
        // flash in progress.
        int safeDurationFrames = Mathf.Max(1, damageFlashDurationFrames);
        int safeIntervalFrames = Mathf.Max(1, damageFlashIntervalFrames);

        for (int frame = 0; frame < safeDurationFrames; frame++)
        {
            // The colors alternate in runs of interval frames: with duration 12 and interval 2,
            // frames 0-1, 4-5 and 8-9 show the flash color and frames 2-3, 6-7 and 10-11 show the
            // original.
            bool isFlashFrame = (frame / safeIntervalFrames) % 2 == 0;

            if (isFlashFrame)
            {
                ApplyFlashColor(damageFlashColor);
            }
            else
            {
                ResetVisualColor();
            }

            // Yielding null resumes on the next frame, so each loop step lasts one frame.
            yield return null;
        }

        damageFlashCoroutine = null;

        if (lowHpActive)
        {
            // 白点滅終了後は、低HP点滅が自然に再開されるよう状態を整える。
            lowHpFlashFrameCounter = 0;
            lowHpFlashColorOn = false;
        }
        else
        {
            // 低HP状態でない場合は通常色へ確実に戻す。
            ResetVisualColor();
        }
    }

    private void UpdateLowHpFlash()
    {
        if (!lowHpActive)
        {
            return;
        }

        if (damageFlashCoroutine != null)
        {
            return;
        }

        if (targetRenderer == null)
        {
            return;
        }

        // With interval 6, five Updates pass unchanged and the sixth toggles the color on, so the
        // blink opens with original color and then alternates every 6 frames.
        lowHpFlashFrameCounter++;

        if (lowHpFlashFrameCounter < lowHpFlashIntervalFrames)
        {
            return;
        }

        lowHpFlashFrameCounter = 0;
        lowHpFlashColorOn = !lowHpFlashColorOn;

        if (lowHpFlashColorOn)
        {
            ApplyFlashColor(lowHpFlashColor);
        }
        else
        {
            ResetVisualColor();
        }
    }

    private void AssignRendererIfNeeded()
    {
        if (targetRenderer != null)
        {
            return;
        }

        // This runs only when no renderer was assigned in the Inspector; the search checks this
        // object first and then its children.
        targetRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void StoreOriginalColor()
    {
        if (targetRenderer == null)
        {
            originalColor = Color.white;
            return;
        }

        originalColor = targetRenderer.color;
    }

    private void ApplyFlashColor(Color flashColor)
    {
        if (targetRenderer == null)
        {
            return;
        }

        // Assigning a Color replaces alpha as well as RGB.
        targetRenderer.color = flashColor;
    }

    private void ResetVisualColor()
    {
        if (targetRenderer == null)
        {
            return;
        }

        targetRenderer.color = originalColor;
    }

    private void OnValidate()
    {
        if (damageFlashDurationFrames < 1)
        {
            damageFlashDurationFrames = 1;
        }

        if (damageFlashIntervalFrames < 1)
        {
            damageFlashIntervalFrames = 1;
        }

        if (lowHpFlashIntervalFrames < 1)
        {
            lowHpFlashIntervalFrames = 1;
        }

        lowHpFlashThresholdRatio = Mathf.Clamp(lowHpFlashThresholdRatio, 0.01f, 1f);
    }
}
