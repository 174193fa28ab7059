/*
 * Plays background music on one looping AudioSource and sound effects as overlapping one-shots on
 * a second AudioSource, with clips and volumes set in the Inspector. Awake registers the first
 * instance as the static Instance and pushes the Inspector volumes and loop flags onto both
 * sources. BGM requests go through PlayBgm, and fade-outs run as a single tracked coroutine that
 * StopBgmFade cancels before any new BGM action. Once a fade finishes, it restores the master
 * volume and can chain into PlayBgm. Most sound-effect calls go through PlaySe, which scales each
 * effect by the master SE volume.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// AudioSource とサウンドClipを登録し、BGM・SEを再生する管理クラス。
/// このクラスを新規アタッチ先のオブジェクトにコンポーネントを追加して使用する。
/// Instance経由で PlayTitleBgm() / PlayStageBgm() / PlayPlayerShotSe() などを呼び出す。
/// </summary>
public class AudioManager : MonoBehaviour
{
    [Header("Audio Sources")]
    [SerializeField] private AudioSource bgmAudioSource;
    [SerializeField] private AudioSource seAudioSource;

    [Header("BGM Clips")]
    [SerializeField] private AudioClip titleBgmClip;
    [SerializeField] private AudioClip stageBgmClip;
    [SerializeField] private AudioClip bossBgmClip;
    [SerializeField] private AudioClip stageClearBgmClip;

    [Header("SE Clips")]
    [SerializeField] private AudioClip playerShotSeClip;
    [SerializeField] private AudioClip enemyShotSeClip;
    [SerializeField] private AudioClip playerHitSeClip;

    [Header("Burst Attack Voice")]
    [SerializeField] private AudioClip burstAttackVoiceClip;
    [SerializeField] private AudioClip superBurstAttackVoiceClip;
    /// <summary>
    /// Values serialized under the field name enemyDestroySeClip are loaded into this field, so
    /// existing Inspector assignments carry over.
    /// </summary>
    [FormerlySerializedAs("enemyDestroySeClip")]
    [SerializeField] private AudioClip enemyDestroySmallSeClip;
    [SerializeField] private AudioClip enemyDestroyMediumSeClip;
    [SerializeField] private AudioClip enemyDestroyBigSeClip;
    [SerializeField] private AudioClip gameStartSeClip;

    [Header("Master Volume")]
    [SerializeField] private float bgmVolume = 0.5f;
    [SerializeField] private float seVolume = 0.8f;

    [Header("Individual SE Volume")]
    [SerializeField] private float playerShotSeVolume = 0.5f;
    [SerializeField] private float enemyShotSeVolume = 0.5f;
    [SerializeField] private float enemyDestroySmallSeVolume = 0.8f;
    [SerializeField] private float enemyDestroyMediumSeVolume = 0.9f;
    [SerializeField] private float enemyDestroyBigSeVolume = 1f;
    [SerializeField] private float gameStartSeVolume = 0.8f;

    [Header("Stage Intro Voice")]
    [SerializeField, Range(0f, 3f)] private float stageIntroVoiceVolumeScale = 1.5f;

    /// <summary>
    /// Holds the running fade coroutine, or null when no fade is active; StopBgmFade relies on it
    /// to cancel a fade before BGM is started, stopped or faded again.
    /// </summary>
    private Coroutine bgmFadeCoroutine;

    // =================================================
    // 入口
    // =================================================

    // どこからでも使えるシングルトンインスタンス
    public static AudioManager Instance { get; private set; }

    public AudioClip TitleBgmClip => titleBgmClip;
    public AudioClip StageBgmClip => stageBgmClip;
    public AudioClip BossBgmClip => bossBgmClip;
    public AudioClip StageClearBgmClip => stageClearBgmClip;

    // =================================================
    // 初期化
    // =================================================

    /// <summary>
    /// AudioManagerを初期化する。
    /// シングルトン化と音量設定の反映を行う。
    /// </summary>
    private void Awake()
    {
        // Singleton setup runs first, so Instance is assigned before other objects can reach the
        // sources through it.
        InitializeSingleton();
        ApplyVolumeSettings();
    }

    /// <summary>
    /// シーン上に存在するAudioManagerを1つだけに制限する。
    /// 2つ目が見つかった場合は自分自身を削除する。
    /// </summary>
    private void InitializeSingleton()
    {
        if (Instance != null && Instance != this)
        {
            // A later duplicate destroys its whole GameObject, while the first registered instance
            // stays as Instance.
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// BGM/SEの音量・ループ設定を、Inspectorで設定された値に合わせて反映する。
    /// </summary>
    private void ApplyVolumeSettings()
    {
        // Each source is configured only if assigned, so a missing source leaves the other one
        // usable.
        if (bgmAudioSource != null)
        {
            bgmAudioSource.volume = bgmVolume;
            bgmAudioSource.loop = true;
            bgmAudioSource.playOnAwake = false;
        }

        if (seAudioSource != null)
        {
            seAudioSource.volume = seVolume;
            seAudioSource.loop = false;
            seAudioSource.playOnAwake = false;
        }
    }

    // =================================================
    // BGM（別AudioSource・ループ）
    // =================================================

    /// <summary>
    /// 指定したBGM Clipを再生する。
    /// 同じBGM Clipが既に再生中の場合は、先頭から再度再生しない。
    /// </summary>
    /// <param name="bgmClip">再生するBGM AudioClip</param>
    public void PlayBgm(AudioClip bgmClip)
    {
        if (bgmAudioSource == null)
        {
            Debug.LogWarning("AudioManager: BGM Audio Source が設定されていません。");
            return;
        }

        if (bgmClip == null)
        {
            Debug.LogWarning("AudioManager: 再生するBGM Clip が設定されていません。");
            return;
        }

        // A fade in progress is cancelled first; otherwise it would keep lowering the volume of
        // the BGM set below and then stop it.
        StopBgmFade();

        // When the same clip is already playing, it keeps its position and only its volume is
        // reset to bgmVolume, which also undoes a fade cut off part-way.
        if (bgmAudioSource.clip == bgmClip && bgmAudioSource.isPlaying)
        {
            bgmAudioSource.volume = bgmVolume;
            return;
        }

        bgmAudioSource.clip = bgmClip;
        bgmAudioSource.volume = bgmVolume;
        bgmAudioSource.loop = true;
        bgmAudioSource.Play();
    }

    /// <summary>
    /// BGMを停止する。状況に応じて使用する（シーン遷移時など）。
    /// </summary>
    public void StopBgm()
    {
        if (bgmAudioSource == null)
        {
            return;
        }

        StopBgmFade();
        bgmAudioSource.Stop();
        // Clearing the clip makes the next PlayBgm call with the same clip start it again instead
        // of treating it as already playing.
        bgmAudioSource.clip = null;
        bgmAudioSource.volume = bgmVolume;
    }

    public void FadeOutBgm(float fadeSeconds)
    {
        FadeOutBgmInternal(fadeSeconds, null, false);
    }

    public void FadeOutBgmAndPlay(AudioClip nextBgmClip, float fadeSeconds)
    {
        FadeOutBgmInternal(fadeSeconds, nextBgmClip, true);
    }

    public void FadeOutStageBgmAndPlayBossBgm(float fadeSeconds)
    {
        FadeOutBgmAndPlay(bossBgmClip, fadeSeconds);
    }

    public void FadeOutStageBgmAndPlayBossBgm(AudioClip stageBossBgmClip, float fadeSeconds)
    {
        // A stage-specific boss clip takes priority, and a null argument falls back to the
        // Inspector boss clip.
        AudioClip nextBossBgmClip = stageBossBgmClip != null ? stageBossBgmClip : bossBgmClip;
        FadeOutBgmAndPlay(nextBossBgmClip, fadeSeconds);
    }

    public void FadeOutStageClearBgm(float fadeSeconds)
    {
        FadeOutBgm(fadeSeconds);
    }

    private void FadeOutBgmInternal(float fadeSeconds, AudioClip nextBgmClip, bool playNextBgm)
    {
        if (bgmAudioSource == null)
        {
            return;
        }

        StopBgmFade();

        if (playNextBgm && nextBgmClip == null)
        {
            Debug.LogWarning("AudioManager: フェードアウト後に再生するBGM Clip が設定されていません。");
            return;
        }

        // When nothing is audible, there is nothing to fade, so the source is reset at once and
        // any next clip starts immediately.
        if (!bgmAudioSource.isPlaying)
        {
            bgmAudioSource.Stop();
            bgmAudioSource.clip = null;
            bgmAudioSource.volume = bgmVolume;

            if (playNextBgm)
            {
                PlayBgm(nextBgmClip);
            }

            return;
        }

        // A zero or negative duration is treated as an instant stop, which also avoids dividing by
        // zero in the coroutine.
        if (fadeSeconds <= 0f)
        {
            bgmAudioSource.Stop();
            bgmAudioSource.clip = null;
            bgmAudioSource.volume = bgmVolume;

            if (playNextBgm)
            {
                PlayBgm(nextBgmClip);
            }

            return;
        }

        // The handle is stored so that a later PlayBgm, StopBgm or fade request can cancel this
        // fade.
        bgmFadeCoroutine = StartCoroutine(FadeOutBgmCoroutine(fadeSeconds, nextBgmClip, playNextBgm));
    }

    private IEnumerator FadeOutBgmCoroutine(float fadeSeconds, AudioClip nextBgmClip, bool playNextBgm)
    {
        // The fade starts from the current volume rather than bgmVolume. Example: startVolume 0.5
        // with fadeSeconds 2; after 1 second t is 0.5 and the volume is 0.25, and at 2 seconds or
        // more t clamps to 1 and the volume reaches 0.
        float startVolume = bgmAudioSource.volume;
        float elapsedTime = 0f;

        while (elapsedTime < fadeSeconds)
        {
            elapsedTime += Time.deltaTime;
            float t = Mathf.Clamp01(elapsedTime / fadeSeconds);
            bgmAudioSource.volume = Mathf.Lerp(startVolume, 0f, t);
            yield return null;
        }

        bgmAudioSource.Stop();
        bgmAudioSource.clip = null;
        // The volume is restored to bgmVolume after Stop, so the next clip played on this source
        // is not silent.
        bgmAudioSource.volume = bgmVolume;
        // The handle is cleared before PlayBgm runs; PlayBgm calls StopBgmFade, which would
        // otherwise try to stop this same coroutine while it is still running.
        bgmFadeCoroutine = null;

        if (playNextBgm)
        {
            PlayBgm(nextBgmClip);
        }
    }

    private void StopBgmFade()
    {
        if (bgmFadeCoroutine == null)
        {
            return;
        }

        StopCoroutine(bgmFadeCoroutine);
        bgmFadeCoroutine = null;
    }

    /// <summary>
    /// InspectorでアサインされたタイトルBGMを再生する。
    /// </summary>
    public void PlayTitleBgm()
    {
        PlayBgm(titleBgmClip);
    }

    /// <summary>
    /// InspectorでアサインされたステージBGMを再生する。
    /// </summary>
    public void PlayStageBgm()
    {
        PlayBgm(stageBgmClip);
    }

    public void PlayStageBgm(AudioClip stageBgmClip)
    {
        // Unlike the boss overload, a null stage clip is not replaced by the Inspector stage clip;
        // it only logs a warning. The parameter hides the field of the same name.
        if (stageBgmClip == null)
        {
            Debug.LogWarning("AudioManager could not play stage BGM because Stage BGM Clip is null.");
            return;
        }

        PlayBgm(stageBgmClip);
    }

    /// <summary>
    /// InspectorでアサインされたボスBGMを再生する。
    /// </summary>
    public void PlayBossBgm()
    {
        PlayBgm(bossBgmClip);
    }

    public void PlayBossBgm(AudioClip stageBossBgmClip)
    {
        // A null argument falls back to the Inspector boss clip through this.bossBgmClip, because
        // the local variable hides the field name.
        AudioClip bossBgmClip = stageBossBgmClip != null ? stageBossBgmClip : this.bossBgmClip;
        PlayBgm(bossBgmClip);
    }

    /// <summary>
    /// InspectorでアサインされたステージクリアBGMを再生する。
    /// </summary>
    public void PlayStageClearBgm()
    {
        PlayBgm(stageClearBgmClip);
    }

    // =================================================
    // ゲーム中SE（AudioSource.PlayOneShot）
    // =================================================

    /// <summary>
    /// プレイヤー弾発射SEを再生する。
    /// </summary>
    public void PlayPlayerShotSe()
    {
        PlaySe(playerShotSeClip, playerShotSeVolume);
    }

    /// <summary>
    /// 敵弾発射SEを再生する。
    /// </summary>
    public void PlayEnemyShotSe()
    {
        PlaySe(enemyShotSeClip, enemyShotSeVolume);
    }

    /// <summary>
    /// 敵撃破SE（小）を再生する。
    /// </summary>
    public void PlayEnemyDestroySe()
    {
        // The parameterless call plays the small destroy sound.
        PlayEnemyDestroySmallSe();
    }

    public void PlayEnemyDestroySmallSe()
    {
        PlaySe(enemyDestroySmallSeClip, enemyDestroySmallSeVolume);
    }

    public void PlayEnemyDestroyMediumSe()
    {
        PlaySe(enemyDestroyMediumSeClip, enemyDestroyMediumSeVolume);
    }

    public void PlayEnemyDestroyBigSe()
    {
        PlaySe(enemyDestroyBigSeClip, enemyDestroyBigSeVolume);
    }

    /// <summary>
    /// 被弾SEを再生する。
    /// </summary>
    public void PlayPlayerHitSe()
    {
        // No individual volume is passed, so this plays at the full master SE volume.
        PlaySe(playerHitSeClip);
    }

    public void PlayGameStartSe()
    {
        PlaySe(gameStartSeClip, gameStartSeVolume);
    }

    // =================================================
    // SE共通再生処理
    // =================================================

    /// <summary>
    /// 指定したSE Clipを個別音量1で再生する。
    /// </summary>
    /// <param name="seClip">再生するSE AudioClip</param>
    public void PlaySe(AudioClip seClip)
    {
        // 個別音量を指定しない場合も、Master Volume は個別SEへ掛ける。
        PlaySe(seClip, 1f);
    }

    public void PlaySe(AudioClip seClip, float individualVolume)
    {
        if (seAudioSource == null)
        {
            Debug.LogWarning("AudioManager: SE Audio Source が設定されていません。");
            return;
        }

        // An unassigned clip is skipped silently, so optional effects can be left empty without
        // log noise.
        if (seClip == null)
        {
            // 未設定は警告を出さず、サイレントスキップする。
            return;
        }

        // Only the individual volume is clamped here; seVolume is kept in range by OnValidate.
        // Example: seVolume 0.8 and playerShotSeVolume 0.5 give 0.4, and an individual value of
        // 1.2 is clamped to 1, giving 0.8.
        float finalVolume = seVolume * Mathf.Clamp01(individualVolume);
        seAudioSource.PlayOneShot(seClip, finalVolume);
    }

    /// <summary>
    /// 敵撃破時の大きさ別SEを、敵ごとのEnemyDestroySeTypeから再生する。
    /// </summary>
    public void PlayEnemyDestroySe(EnemyDestroySeType destroySeType)
    {
        switch (destroySeType)
        {
            case EnemyDestroySeType.Small:
                PlayEnemyDestroySmallSe();
                break;
            case EnemyDestroySeType.Medium:
                PlayEnemyDestroyMediumSe();
                break;
            case EnemyDestroySeType.Big:
                PlayEnemyDestroyBigSe();
                break;
            // Any value other than Small, Medium or Big falls back to the small sound.
            default:
                PlayEnemyDestroySmallSe();
                break;
        }
    }

    // =================================================
    // 必殺技SE / 声
    // =================================================

    /// <summary>
    /// 必殺技発動時の声SEを再生する。
    /// </summary>
    public void PlayBurstAttackVoice()
    {
        // This early return matches PlaySe, which would also skip a null clip.
        if (burstAttackVoiceClip == null)
        {
            return;
        }

        PlaySe(burstAttackVoiceClip);
    }

    /// <summary>
    /// 激必殺技発動時の声SEを再生する。
    /// </summary>
    public void PlaySuperBurstAttackVoice()
    {
        if (superBurstAttackVoiceClip == null)
        {
            return;
        }

        PlaySe(superBurstAttackVoiceClip);
    }

    /// <summary>
    /// ステージ開始時の声を、Stage Intro Voice の音量倍率で再生する。
    /// </summary>
    /// <param name="voiceClip">再生する声 AudioClip</param>
    public void PlayStageIntroVoice(AudioClip voiceClip)
    {
        if (voiceClip == null)
        {
            return;
        }

        if (seAudioSource == null)
        {
            return;
        }

        // The scale goes straight to PlayOneShot without multiplying by seVolume, and its
        // Inspector range of 0 to 3 allows it to be louder than other effects.
        seAudioSource.PlayOneShot(voiceClip, stageIntroVoiceVolumeScale);
    }

    // =================================================
    // バリデーション
    // =================================================

    /// <summary>
    /// Inspectorで入力された音量を0〜1の範囲に制限し、AudioSourceへ反映する。
    /// </summary>
    private void OnValidate()
    {
        // OnValidate runs in the editor when Inspector values change, so every volume is kept
        // between 0 and 1 before use. The intro voice scale is not clamped here; its range comes
        // from its Range attribute.
        bgmVolume = Mathf.Clamp01(bgmVolume);
        seVolume = Mathf.Clamp01(seVolume);
        playerShotSeVolume = Mathf.Clamp01(playerShotSeVolume);
        enemyShotSeVolume = Mathf.Clamp01(enemyShotSeVolume);
        enemyDestroySmallSeVolume = Mathf.Clamp01(enemyDestroySmallSeVolume);
        enemyDestroyMediumSeVolume = Mathf.Clamp01(enemyDestroyMediumSeVolume);
        enemyDestroyBigSeVolume = Mathf.Clamp01(enemyDestroyBigSeVolume);
        gameStartSeVolume = Mathf.Clamp01(gameStartSeVolume);

        // Reapplying the settings copies edited master volumes onto assigned sources right away,
        // as long as they are set.
        ApplyVolumeSettings();
    }
}
