/*
 * Tracks the player's remaining lives and runs the hit, respawn and post-respawn invincibility
 * cycle. A hit from TryTakeHit comes either from outside bullet code or from this object's own
 * enemy trigger contacts. It marks the player defeated, spends a life, hides the sprite and
 * disables control and shooting. It then either starts a delayed respawn coroutine or, once lives
 * drop below zero, raises GameOverRequested. The respawn coroutine moves the player back to the
 * respawn point and starts a blinking invincibility coroutine. The flags isDefeated, isInvincible
 * and isGameOverRequested gate every later hit, and LivesChanged reports each life change to
 * listeners.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// プレイヤーの残機、被弾、リスポーン、無敵状態を管理するクラス。
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    /// <summary>
    /// Game over is requested only when the count drops below zero, so with 2 the third hit ends
    /// the game (2 → 1 → 0 → -1). OnValidate keeps this at 0 or more, and 0 means the first hit
    /// ends the game.
    /// </summary>
    [Header("Lives")]
[SerializeField]
    private int initialLives = 2;

    [Header("Respawn")]
[SerializeField]
    private Vector3 respawnPosition = new Vector3(5f, -8f, 0f);

    [SerializeField]
    private float respawnDelaySeconds = 1f;

    [SerializeField]
    private float invincibleSecondsAfterRespawn = 1f;

    /// <summary>
    /// Length of one blink toggle in frames, turned into seconds in InvincibleRoutine by dividing
    /// by 60; 6 gives 0.1 s per toggle.
    /// </summary>
    [SerializeField]
    private int blinkIntervalFrames = 6;

    [Header("References")]
[SerializeField]
    private SpriteRenderer playerSpriteRenderer;

    [SerializeField]
    private PlayerController playerController;

    [SerializeField]
    private PlayerShooter playerShooter;

    [SerializeField]
    private PlayerVisualTiltController visualTiltController;

    [SerializeField]
    private PlayerHitEffectPool playerHitEffectPool;

    [SerializeField]
    private AudioManager audioManager;

    /// <summary>
    /// If this stays null after Awake, TryTakeHit skips its Playing-state check and accepts hits in
    /// any state.
    /// </summary>
    [SerializeField]
    private GameStateManager gameStateManager;

    [Header("Debug")]
[SerializeField]
    private bool logHealthState = true;

    /// <summary>
    /// Becomes -1 on the hit that requests game over, and LivesChanged listeners receive that
    /// negative value too.
    /// </summary>
    private int currentLives;

    private bool isInvincible;

    private bool isDefeated;

    /// <summary>
    /// Once set, only InitializeHealth or ResetForNextStageStart clears it; while set, hits are
    /// rejected and RespawnPlayer does nothing.
    /// </summary>
    private bool isGameOverRequested;

    /// <summary>
    /// Handles are kept so that a pending respawn or blink can be stopped when the player is reset
    /// or the game ends.
    /// </summary>
    private Coroutine respawnCoroutine;

    private Coroutine invincibleCoroutine;

    /// <summary>
    /// Stays -1 when no layer named "Enemy" exists, because NameToLayer returns -1; IsEnemy then
    /// relies only on the Enemy component check.
    /// </summary>
    private int enemyLayer = -1;

    public event Action<int> LivesChanged;

    public event Action GameOverRequested;

    public int CurrentLives => currentLives;

    public bool IsInvincible => isInvincible;

    public bool IsDefeated => isDefeated;

    public bool IsGameOverRequested => isGameOverRequested;

    public Vector3 RespawnPosition => respawnPosition;

    public float RespawnDelaySeconds => respawnDelaySeconds;

    public float InvincibleSecondsAfterRespawn => invincibleSecondsAfterRespawn;

    public int BlinkIntervalFrames => blinkIntervalFrames;

    /// <summary>
    /// Fills each reference left empty in the Inspector. The sprite is looked up first on a child
    /// named "Visual", then on any child. The player components come from this object, and the
    /// effect pool and the audio and game state managers come from the scene. InitializeHealth runs
    /// last so that its visibility and enable calls reach the references just found.
    /// </summary>
    private void Awake()
    {
        enemyLayer = LayerMask.NameToLayer("Enemy");

        if (playerSpriteRenderer == null)
        {
            Transform visualTransform = transform.Find("Visual");
            if (visualTransform != null)
            {
                playerSpriteRenderer = visualTransform.GetComponent<SpriteRenderer>();
            }
        }

        if (playerSpriteRenderer == null)
        {
            playerSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        if (playerController == null)
        {
            playerController = GetComponent<PlayerController>();
        }

        if (playerShooter == null)
        {
            playerShooter = GetComponent<PlayerShooter>();
        }

        if (visualTiltController == null)
        {
            visualTiltController = GetComponent<PlayerVisualTiltController>();
        }

        if (playerHitEffectPool == null)
        {
            playerHitEffectPool = FindFirstObjectByType<PlayerHitEffectPool>();
        }

        if (audioManager == null)
        {
            audioManager = FindFirstObjectByType<AudioManager>();
        }

        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }

        InitializeHealth();
    }

    /// <summary>
    /// The starting count is announced in Start rather than Awake, so listeners that subscribe
    /// during their own Awake or OnEnable still receive it.
    /// </summary>
    private void Start()
    {
        NotifyLivesChanged();
    }

    /// <summary>
    /// StopInvincibleCoroutine also clears isInvincible and shows the sprite, so no half-finished
    /// blink survives the reset.
    /// </summary>
    private void InitializeHealth()
    {
        currentLives = initialLives;
        isInvincible = false;
        isDefeated = false;
        isGameOverRequested = false;

        StopRespawnCoroutine();
        StopInvincibleCoroutine();

        ResetVisualTilt();
        SetPlayerVisible(true);
        SetPlayerControlEnabled(true);
        SetPlayerShootingEnabled(true);

        if (logHealthState)
        {
            Debug.Log($"PlayerHealth initialized. Lives: {currentLives}");
        }
    }

    /// <summary>
    /// ゲーム開始時にプレイヤーの残機と状態を初期化する。
    /// </summary>
    public void ResetForStageStart()
    {
        // InitializeHealth does not raise LivesChanged itself, so the restored count is announced
        // after the player is moved and reactivated.
        InitializeHealth();

        transform.position = respawnPosition;
        gameObject.SetActive(true);

        NotifyLivesChanged();
    }
    /// <summary>
    /// Matches the stage-start reset except that currentLives is left untouched, so lives carry
    /// over into the next stage.
    /// </summary>
    public void ResetForNextStageStart()
    {
        isInvincible = false;
        isDefeated = false;
        isGameOverRequested = false;

        StopRespawnCoroutine();
        StopInvincibleCoroutine();

        transform.position = respawnPosition;
        gameObject.SetActive(true);

        ResetVisualTilt();
        SetPlayerVisible(true);
        SetPlayerControlEnabled(true);
        SetPlayerShootingEnabled(true);

        NotifyLivesChanged();

        if (logHealthState)
        {
            Debug.Log($"PlayerHealth reset for next stage. Lives kept: {currentLives}");
        }
    }

    /// <summary>
    /// プレイヤーがダメージを受けられる状態かどうか。
    /// Playing以外、無敵中、倒されている場合はダメージを受けない。
    /// </summary>
    private bool CanTakeDamage()
    {
        if (gameStateManager != null && gameStateManager.CurrentState != GameState.Playing)
        {
            return false;
        }

        if (isInvincible)
        {
            return false;
        }

        if (isDefeated)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 敵弾に当たった時に外部から呼ばれるメソッド。
    /// </summary>
    /// <returns>被弾処理が成功したらtrue。</returns>
    public bool OnHitByEnemyBullet()
    {
        return TryTakeHit("enemy bullet");
    }

    /// <summary>
    /// 敵弾や敵本体との接触で被弾処理を行う。
    /// Playing以外、ゲームオーバー要求済み、無敵中、倒されている場合は無視する。
    /// </summary>
    public bool TryTakeHit(string hitSource)
    {
        // Each guard returns false without changing any state; their order only decides which
        // reason gets logged.
        if (gameStateManager != null && gameStateManager.CurrentState != GameState.Playing)
        {
            if (logHealthState)
            {
                Debug.Log($"Player ignored hit because current state is not Playing. Source: {hitSource}");
            }

            return false;
        }

        if (isGameOverRequested)
        {
            if (logHealthState)
            {
                Debug.Log($"Player ignored hit because GameOver is already requested. Source: {hitSource}");
            }

            return false;
        }

        if (isInvincible)
        {
            if (logHealthState)
            {
                Debug.Log($"Player ignored hit because invincible. Source: {hitSource}");
            }

            return false;
        }

        if (isDefeated)
        {
            if (logHealthState)
            {
                Debug.Log($"Player ignored hit because already defeated. Source: {hitSource}");
            }

            return false;
        }

        // Set before DecreaseLife raises LivesChanged, so a listener that calls TryTakeHit again
        // during that event is rejected as already defeated.
        isDefeated = true;

        DecreaseLife();

        ResetVisualTilt();
        // The effect uses the current position, where the hit happened, before any respawn moves
        // the player.
        SpawnPlayerHitEffect();
        PlayPlayerHitSe();

        SetPlayerVisible(false);
        SetPlayerControlEnabled(false);
        SetPlayerShootingEnabled(false);

        // The life is already spent here: a hit taken at 0 lives leaves -1 and ends the game,
        // while a hit at 1 life leaves 0 and respawns.
        if (currentLives < 0)
        {
            RequestGameOver();
        }
        else
        {
            StartRespawnCoroutine();
        }

        if (logHealthState)
        {
            Debug.Log($"Player hit by {hitSource}.");
        }

        return true;
    }
    /// <summary>
    /// 残機を1減らす。
    /// </summary>
    private void DecreaseLife()
    {
        currentLives--;
        NotifyLivesChanged();

        if (logHealthState)
        {
            Debug.Log($"Player lives decreased. Lives: {currentLives}");
        }
    }

    /// <summary>
    /// ゲームオーバーを要求する。
    /// GameOverRequestedイベントを発行する。
    /// </summary>
    private void RequestGameOver()
    {
        // Repeat requests return early, so GameOverRequested fires at most once until a reset
        // clears the flag.
        if (isGameOverRequested)
        {
            return;
        }

        isGameOverRequested = true;

        // StopInvincibleCoroutine re-shows the sprite, so the player must be hidden after these
        // two stops or it would stay visible.
        StopRespawnCoroutine();
        StopInvincibleCoroutine();

        SetPlayerVisible(false);
        SetPlayerControlEnabled(false);
        SetPlayerShootingEnabled(false);

        GameOverRequested?.Invoke();

        if (logHealthState)
        {
            Debug.Log("GameOver requested, but GameState system is not implemented yet.");
        }
    }

    /// <summary>
    /// Stopping first keeps at most one respawn pending; calling this again restarts the delay.
    /// </summary>
    private void StartRespawnCoroutine()
    {
        StopRespawnCoroutine();

        respawnCoroutine = StartCoroutine(RespawnRoutine());
    }

    private void StopRespawnCoroutine()
    {
        if (respawnCoroutine != null)
        {
            StopCoroutine(respawnCoroutine);
            respawnCoroutine = null;
        }
    }

    private IEnumerator RespawnRoutine()
    {
        // With a zero delay nothing is yielded, so the respawn runs inside StartCoroutine, before
        // TryTakeHit returns.
        if (respawnDelaySeconds > 0f)
        {
            yield return new WaitForSeconds(respawnDelaySeconds);
        }

        RespawnPlayer();
        respawnCoroutine = null;
    }

    /// <summary>
    /// プレイヤーを初期位置へ戻し、無敵状態に入る。
    /// </summary>
    private void RespawnPlayer()
    {
        // A game over requested while the delay was running keeps the player hidden and
        // uncontrollable.
        if (isGameOverRequested)
        {
            return;
        }

        transform.position = respawnPosition;

        isDefeated = false;

        ResetVisualTilt();

        SetPlayerVisible(true);
        SetPlayerControlEnabled(true);
        SetPlayerShootingEnabled(true);

        // Invincibility begins only after the player is visible and controllable again, so it
        // covers the moment they reappear.
        StartInvincibleCoroutine();

        if (logHealthState)
        {
            Debug.Log($"Player respawned at {respawnPosition}");
        }
    }

    private void StartInvincibleCoroutine()
    {
        StopInvincibleCoroutine();

        invincibleCoroutine = StartCoroutine(InvincibleRoutine());
    }

    /// <summary>
    /// Always clears the flag and shows the sprite, even when no coroutine was running, so callers
    /// can use it to end invincibility immediately.
    /// </summary>
    private void StopInvincibleCoroutine()
    {
        if (invincibleCoroutine != null)
        {
            StopCoroutine(invincibleCoroutine);
            invincibleCoroutine = null;
        }

        isInvincible = false;
        SetPlayerVisible(true);
    }

    /// <summary>
    /// リスポーン後の無敵時間と点滅処理。
    /// </summary>
    private IEnumerator InvincibleRoutine()
    {
        // The flag is set before the first yield, so it is already on when
        // StartInvincibleCoroutine returns.
        isInvincible = true;

        if (logHealthState)
        {
            Debug.Log("Player invincible started.");
        }

        float elapsedSeconds = 0f;
        // Example: 6 frames / 60 = 0.1 s, so 1 s of invincibility runs the loop 10 times, hiding
        // the sprite on the first toggle. Elapsed time is summed from the nominal interval rather
        // than measured. With 0 s the loop is skipped and the flag is cleared again at once.
        float blinkIntervalSeconds = blinkIntervalFrames / 60f;

        bool visible = true;

        while (elapsedSeconds < invincibleSecondsAfterRespawn)
        {
            visible = !visible;
            SetPlayerVisible(visible);

            yield return new WaitForSeconds(blinkIntervalSeconds);

            elapsedSeconds += blinkIntervalSeconds;
        }

        // Ends visible whatever the parity of the toggle count.
        isInvincible = false;
        SetPlayerVisible(true);

        invincibleCoroutine = null;

        if (logHealthState)
        {
            Debug.Log("Player invincible ended.");
        }
    }

    private void SetPlayerVisible(bool visible)
    {
        if (playerSpriteRenderer == null)
        {
            return;
        }

        // Only the renderer is toggled; the GameObject stays active, so trigger callbacks keep
        // arriving while the player is hidden.
        playerSpriteRenderer.enabled = visible;
    }
    private void ResetVisualTilt()
    {
        if (visualTiltController == null)
        {
            return;
        }

        visualTiltController.ResetTilt();
    }

    private void SpawnPlayerHitEffect()
    {
        if (playerHitEffectPool == null)
        {
            return;
        }

        playerHitEffectPool.Spawn(transform.position);
    }

    private void PlayPlayerHitSe()
    {
        if (audioManager == null)
        {
            return;
        }

        audioManager.PlayPlayerHitSe();
    }

    private void SetPlayerControlEnabled(bool enabled)
    {
        if (playerController == null)
        {
            return;
        }

        playerController.SetControlEnabled(enabled);
    }

    private void SetPlayerShootingEnabled(bool enabled)
    {
        if (playerShooter == null)
        {
            return;
        }

        playerShooter.SetShootingEnabled(enabled);
    }

    private void NotifyLivesChanged()
    {
        LivesChanged?.Invoke(currentLives);
    }

    /// <summary>
    /// 外部から無敵状態をON/OFFしたい場合に使う。
    /// </summary>
    public void SetInvincible(bool value)
    {
        // Only the flag changes; a running blink coroutine keeps going and clears the flag again
        // when it ends.
        isInvincible = value;

        if (logHealthState)
        {
            Debug.Log($"Player invincible: {isInvincible}");
        }
    }

    /// <summary>
    /// 外部から倒され状態をON/OFFしたい場合に使う。
    /// 通常は被弾や復活処理の内部で使う。
    /// </summary>
    public void SetDefeated(bool value)
    {
        // Setting false does not restore visibility, control or shooting; only a respawn or a
        // reset restores those.
        isDefeated = value;

        if (logHealthState)
        {
            Debug.Log($"Player defeated: {isDefeated}");
        }
    }

    /// <summary>
    /// デバッグ確認用に現在の状態をログ出力する。
    /// </summary>
    public void DebugPrintHealthState()
    {
        Debug.Log(
            $"PlayerHealth State / Lives: {currentLives} / " +
            $"Invincible: {isInvincible} / " +
            $"Defeated: {isDefeated} / " +
            $"GameOverRequested: {isGameOverRequested}"
        );
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsEnemy(other))
        {
            return;
        }

        TryTakeHit("enemy body");
    }

    /// <summary>
    /// Stay fires on every physics step while the colliders overlap. TryTakeHit rejects these calls
    /// during invincibility, so an enemy still touching the player lands a new hit as soon as
    /// invincibility ends.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (!IsEnemy(other))
        {
            return;
        }

        TryTakeHit("enemy body");
    }

    private bool IsEnemy(Collider2D other)
    {
        if (other == null)
        {
            return false;
        }

        // The layer test comes first; objects on any other layer still count as enemies if they
        // carry an Enemy component.
        if (enemyLayer >= 0 && other.gameObject.layer == enemyLayer)
        {
            return true;
        }

        return other.GetComponent<Enemy>() != null;
    }

    private void OnValidate()
    {
        if (initialLives < 0)
        {
            initialLives = 0;
        }

        if (respawnDelaySeconds < 0f)
        {
            respawnDelaySeconds = 0f;
        }

        if (invincibleSecondsAfterRespawn < 0f)
        {
            invincibleSecondsAfterRespawn = 0f;
        }

        // A zero interval would never advance elapsedSeconds in InvincibleRoutine, so the blink
        // loop would not end.
        if (blinkIntervalFrames < 1)
        {
            blinkIntervalFrames = 1;
        }
    }
}
