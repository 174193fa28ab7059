/*
 * Gives the gameplay camera a render texture created at runtime with the configured size and shows
 * that texture in a RawImage. Initialize runs from both Awake and OnEnable. It creates the texture
 * only when none exists or the size changed, then points the camera and image at it. Every
 * LateUpdate reapplies the camera position, size, aspect and target, plus the image's texture and
 * full UV rectangle. OnDestroy detaches the texture from the camera and frees it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class GameplayRenderTextureRuntimeGuard : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private RawImage gameDisplayRawImage;

    [Header("Camera Fixed Settings")]
    [SerializeField] private Vector3 fixedCameraPosition = new Vector3(5f, 0f, -10f);
    [SerializeField] private float orthographicSize = 10f;

    [Header("Render Texture Size")]
    [SerializeField] private int gameplayTextureWidth = 240;
    [SerializeField] private int gameplayTextureHeight = 320;

    [Header("Debug")]
    [SerializeField] private bool logOnStart = true;

    private Camera targetCamera;
    /// <summary>
    /// This texture is owned by this component: it is created in CreateRuntimeRenderTextureIfNeeded
    /// and freed only through ReleaseRuntimeRenderTexture.
    /// </summary>
    private RenderTexture runtimeRenderTexture;

    private void Awake()
    {
        Initialize();
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void LateUpdate()
    {
        // アセットのInspector値や別Sceneでの設定に引っ張られないように、毎フレーム補正する。
        ApplyCameraSettings();
        ApplyRawImageSettings();
    }

    private void OnDestroy()
    {
        ReleaseRuntimeRenderTexture();
    }

    private void Initialize()
    {
        if (targetCamera == null)
        {
            targetCamera = GetComponent<Camera>();
        }

        // The texture must exist before the settings are applied so that the camera and image
        // receive it rather than null.
        CreateRuntimeRenderTextureIfNeeded();
        ApplyCameraSettings();
        ApplyRawImageSettings();

        if (logOnStart)
        {
            Debug.Log(
                "[GameplayRenderTextureRuntimeGuard] Initialized. " +
                $"RT={runtimeRenderTexture.width}x{runtimeRenderTexture.height}, " +
                $"CameraAspect={targetCamera.aspect}, " +
                $"CameraSize={targetCamera.orthographicSize}");
        }
    }

    private void CreateRuntimeRenderTextureIfNeeded()
    {
        // This check stops the OnEnable call that follows Awake from recreating the texture; size
        // changes in the inspector take effect only on the next Initialize.
        if (runtimeRenderTexture != null &&
            runtimeRenderTexture.width == gameplayTextureWidth &&
            runtimeRenderTexture.height == gameplayTextureHeight)
        {
            return;
        }

        // The old texture is detached and freed before its replacement is made.
        ReleaseRuntimeRenderTexture();

        // A depth argument of 0 creates the texture without a depth buffer.
        runtimeRenderTexture = new RenderTexture(
            gameplayTextureWidth,
            gameplayTextureHeight,
            0,
            RenderTextureFormat.ARGB32);

        runtimeRenderTexture.name = "Runtime_GameplayRenderTexture_240x320";
        // Point filtering keeps each texel sharp when the small texture is scaled up on screen,
        // and Clamp stops the edges from sampling the opposite side.
        runtimeRenderTexture.filterMode = FilterMode.Point;
        runtimeRenderTexture.wrapMode = TextureWrapMode.Clamp;
        runtimeRenderTexture.antiAliasing = 1;
        runtimeRenderTexture.useMipMap = false;
        runtimeRenderTexture.autoGenerateMips = false;
        // Create allocates the texture now instead of on first use.
        runtimeRenderTexture.Create();
    }

    private void ApplyCameraSettings()
    {
        if (targetCamera == null)
        {
            return;
        }

        transform.position = fixedCameraPosition;

        targetCamera.orthographic = true;
        targetCamera.orthographicSize = orthographicSize;
        targetCamera.targetTexture = runtimeRenderTexture;
        // The float cast avoids integer division: 240 / 320 would be 0, while the cast gives 0.75.
        targetCamera.aspect =
            (float)gameplayTextureWidth / gameplayTextureHeight;
    }

    private void ApplyRawImageSettings()
    {
        if (gameDisplayRawImage == null)
        {
            return;
        }

        // Assigning only on a mismatch leaves the image untouched on the usual frames where
        // nothing changed.
        if (gameDisplayRawImage.texture != runtimeRenderTexture)
        {
            gameDisplayRawImage.texture = runtimeRenderTexture;
        }

        // This keeps the image showing the whole texture, from 0 to 1 on both axes.
        if (gameDisplayRawImage.uvRect != new Rect(0f, 0f, 1f, 1f))
        {
            gameDisplayRawImage.uvRect = new Rect(0f, 0f, 1f, 1f);
        }
    }

    private void ReleaseRuntimeRenderTexture()
    {
        if (runtimeRenderTexture == null)
        {
            return;
        }

        // The camera is detached first so that it is not left rendering into a destroyed texture.
        if (targetCamera != null &&
            targetCamera.targetTexture == runtimeRenderTexture)
        {
            targetCamera.targetTexture = null;
        }

        // Release frees the GPU memory, and Destroy removes the texture object itself.
        runtimeRenderTexture.Release();
        Destroy(runtimeRenderTexture);
        runtimeRenderTexture = null;
    }

    /// <summary>
    /// Sizes of 1 or less and near-zero orthographic sizes are reset to the defaults rather than
    /// clamped.
    /// </summary>
    private void OnValidate()
    {
        if (gameplayTextureWidth <= 1)
        {
            gameplayTextureWidth = 240;
        }

        if (gameplayTextureHeight <= 1)
        {
            gameplayTextureHeight = 320;
        }

        if (orthographicSize <= 0.01f)
        {
            orthographicSize = 10f;
        }
    }
}
