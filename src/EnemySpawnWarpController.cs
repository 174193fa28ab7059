/*
 * Plays a one-shot warp on a sprite. The renderer is switched to a per-object copy of a warp
 * material template, the copy's shader properties are animated with an ease-out curve over
 * durationSeconds, and then normalMaterial is put back. PlaySpawnWarp starts the coroutine and
 * restarts it if one is already running. Enabling, disabling and failed checks all put
 * normalMaterial back, so the sprite is not left showing the warp. The copy is created once,
 * reused by later plays and destroyed with the component.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 敵出現Warp Shaderを再生する。
/// 1回限りの再生。再生終了後、元のSprite Materialへ戻す。
/// </summary>
public class EnemySpawnWarpController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private SpriteRenderer targetSpriteRenderer;

    [Tooltip("通常時に戻すMaterial。PROJECT-Sでは基本的にSprites-Defaultを設定する。")]
    [SerializeField] private Material normalMaterial;

    [Tooltip("EX283で作成したSpawnRasterWarp.matを設定する。")]
    [SerializeField] private Material spawnWarpMaterialTemplate;

    [Header("Timing")]
    [SerializeField] private float durationSeconds = 0.35f;

    [Header("Warp")]
    [SerializeField] private float startWarpStrength = 0.035f;
    [SerializeField] private float endWarpStrength = 0f;
    [SerializeField] private float waveFrequency = 18f;
    [SerializeField] private float waveScrollSpeed = 20f;

    [Header("Alpha")]
    [SerializeField] private float startAlphaMultiplier = 0.65f;
    [SerializeField] private float endAlphaMultiplier = 1f;

    [Header("Play")]
    [SerializeField] private bool playOnEnable = false;

    [Header("Debug")]
    [SerializeField] private bool logWarp = false;

    /// <summary>
    /// These names must match properties declared by the warp shader; setting a name the shader
    /// lacks changes nothing on screen.
    /// </summary>
    private const string WarpStrengthPropertyName = "_WarpStrength";
    private const string WaveFrequencyPropertyName = "_WaveFrequency";
    private const string WavePhasePropertyName = "_WavePhase";
    private const string AlphaMultiplierPropertyName = "_AlphaMultiplier";

    /// <summary>
    /// Created on the first play and reused after that. This component owns it and destroys it in
    /// OnDestroy.
    /// </summary>
    private Material runtimeWarpMaterial = null;
    private Coroutine warpCoroutine = null;

    private void Awake()
    {
        AutoFindReferences();
        RestoreNormalMaterial();
    }

    private void OnEnable()
    {
        // Restoring first means an object re-enabled in the middle of a warp starts from
        // normalMaterial before any new play.
        RestoreNormalMaterial();

        if (playOnEnable == true)
        {
            PlaySpawnWarp();
        }
    }

    private void OnDisable()
    {
        StopSpawnWarpAndRestoreMaterial();
    }

    public void PlaySpawnWarp()
    {
        // When any requirement is missing, the sprite is reset rather than left on an earlier warp
        // material.
        if (CanPlayWarp() == false)
        {
            RestoreNormalMaterial();
            return;
        }

        // Stopping the running coroutine lets the new play start again from time zero.
        if (warpCoroutine != null)
        {
            StopCoroutine(warpCoroutine);
            warpCoroutine = null;
        }

        warpCoroutine = StartCoroutine(PlaySpawnWarpRoutine());
    }

    private IEnumerator PlaySpawnWarpRoutine()
    {
        PrepareRuntimeMaterial();

        float elapsedSeconds = 0f;

        while (elapsedSeconds < durationSeconds)
        {
            // Example: 0.35 s at 60 fps (about 0.0167 s per frame) runs about 21 frames. Clamp01
            // caps the last frame's ratio at 1, so the end values are reached exactly.
            elapsedSeconds += Time.deltaTime;

            float normalizedTime = Mathf.Clamp01(elapsedSeconds / durationSeconds);

            ApplyWarpValues(normalizedTime);

            yield return null;
        }

        // Runs one frame after the final values were applied, because the loop yields after each
        // apply.
        RestoreNormalMaterial();

        warpCoroutine = null;

        if (logWarp == true)
        {
            Debug.Log("Spawn warp finished: " + gameObject.name);
        }
    }

    private void PrepareRuntimeMaterial()
    {
        if (runtimeWarpMaterial == null)
        {
            // new Material copies the template, so per-object property changes never touch the
            // template asset or other enemies.
            runtimeWarpMaterial = new Material(spawnWarpMaterialTemplate);
            runtimeWarpMaterial.name = spawnWarpMaterialTemplate.name + "_Runtime_" + gameObject.name;
        }

        // Assigning sharedMaterial avoids the extra material instance that the material setter
        // would create.
        targetSpriteRenderer.sharedMaterial = runtimeWarpMaterial;

        // Start values are applied in the same frame as the swap, so the first rendered frame
        // already uses the start strength and alpha.
        ApplyWarpValues(0f);

        if (logWarp == true)
        {
            Debug.Log("Spawn warp started: "
                      + gameObject.name
                      + " / Warp Shader: "
                      + runtimeWarpMaterial.shader.name);
        }
    }

    private void ApplyWarpValues(float normalizedTime)
    {
        if (runtimeWarpMaterial == null)
        {
            return;
        }

        // Example: at t = 0.5 the eased value is 1 - 0.5³ = 0.875. With the defaults, strength is
        // about 0.0044 and alpha 0.65 + 0.35 × 0.875 ≈ 0.956, so most of the change happens early.
        float easedTime = EaseOutCubic(normalizedTime);

        float warpStrength = Mathf.Lerp(startWarpStrength, endWarpStrength, easedTime);
        float alphaMultiplier = Mathf.Lerp(startAlphaMultiplier, endAlphaMultiplier, easedTime);

        // The phase comes from the global Time.time, not elapsed time, so the wave does not start
        // from the same phase on every play.
        float wavePhase = Time.time * waveScrollSpeed;

        runtimeWarpMaterial.SetFloat(WarpStrengthPropertyName, warpStrength);
        runtimeWarpMaterial.SetFloat(WaveFrequencyPropertyName, waveFrequency);
        runtimeWarpMaterial.SetFloat(WavePhasePropertyName, wavePhase);
        runtimeWarpMaterial.SetFloat(AlphaMultiplierPropertyName, alphaMultiplier);
    }

    private float EaseOutCubic(float t)
    {
        float invT = 1f - t;
        return 1f - (invT * invT * invT);
    }

    private bool CanPlayWarp()
    {
        if (targetSpriteRenderer == null)
        {
            Debug.LogWarning("Target Sprite Renderer is not assigned to EnemySpawnWarpController.");
            return false;
        }

        if (normalMaterial == null)
        {
            Debug.LogWarning("Normal Material is not assigned to EnemySpawnWarpController. Set Sprites-Default.");
            return false;
        }

        if (spawnWarpMaterialTemplate == null)
        {
            Debug.LogWarning("Spawn Warp Material Template is not assigned to EnemySpawnWarpController.");
            return false;
        }

        if (spawnWarpMaterialTemplate.shader == null)
        {
            Debug.LogWarning("Spawn Warp Material Template has no shader.");
            return false;
        }

        // The duration is the divisor for normalized time in the routine; OnValidate also floors
        // it at 0.01 in the Editor.
        if (durationSeconds <= 0f)
        {
            return false;
        }

        return true;
    }

    private void AutoFindReferences()
    {
        if (targetSpriteRenderer == null)
        {
            targetSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (targetSpriteRenderer == null)
        {
            // Falls back to the first SpriteRenderer found in the children.
            targetSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    private void StopSpawnWarpAndRestoreMaterial()
    {
        if (warpCoroutine != null)
        {
            StopCoroutine(warpCoroutine);
            warpCoroutine = null;
        }

        RestoreNormalMaterial();
    }

    private void RestoreNormalMaterial()
    {
        if (targetSpriteRenderer == null)
        {
            return;
        }

        if (normalMaterial == null)
        {
            return;
        }

        targetSpriteRenderer.sharedMaterial = normalMaterial;
    }

    private void OnDestroy()
    {
        if (runtimeWarpMaterial != null)
        {
            // Only the runtime copy is destroyed; normalMaterial and the template are left as they
            // are.
            Destroy(runtimeWarpMaterial);
            runtimeWarpMaterial = null;
        }
    }

    [ContextMenu("Debug Play Spawn Warp")]
    private void DebugPlaySpawnWarp()
    {
        PlaySpawnWarp();
    }

    [ContextMenu("Debug Restore Normal Material")]
    private void DebugRestoreNormalMaterial()
    {
        RestoreNormalMaterial();
    }

    private void OnValidate()
    {
        if (durationSeconds < 0.01f)
        {
            durationSeconds = 0.01f;
        }

        if (startWarpStrength < 0f)
        {
            startWarpStrength = 0f;
        }

        if (endWarpStrength < 0f)
        {
            endWarpStrength = 0f;
        }

        if (waveFrequency < 0f)
        {
            waveFrequency = 0f;
        }

        if (waveScrollSpeed < 0f)
        {
            waveScrollSpeed = 0f;
        }

        // Alpha multipliers are kept in 0..1; the warp values above only need to be non-negative.
        startAlphaMultiplier = Mathf.Clamp01(startAlphaMultiplier);
        endAlphaMultiplier = Mathf.Clamp01(endAlphaMultiplier);
    }
}
