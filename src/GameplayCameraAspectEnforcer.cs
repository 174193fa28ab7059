/*
 * Pins its camera to a fixed position, orthographic size, aspect and optional render texture
 * target. It reapplies all of them in Awake, OnEnable and every LateUpdate, so changes made
 * elsewhere during a frame are overwritten before the next one.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameplayCameraAspectEnforcer : MonoBehaviour
{
    [Header("Camera Fixed Settings")]
    [SerializeField] private Vector3 fixedPosition = new Vector3(5f, 0f, -10f);
    [SerializeField] private float orthographicSize = 10f;

    [Header("Gameplay Area")]
    [SerializeField] private float gameplayWidth = 240f;
    [SerializeField] private float gameplayHeight = 320f;

    [Header("Render Texture")]
    [SerializeField] private RenderTexture gameplayRenderTexture;

    private Camera targetCamera;

    private void Awake()
    {
        Apply();
    }

    private void OnEnable()
    {
        Apply();
    }

    private void LateUpdate()
    {
        Apply();
    }

    private void OnValidate()
    {
        // Values of 1 or less are reset to the defaults rather than clamped.
        if (gameplayWidth <= 1f)
        {
            gameplayWidth = 240f;
        }

        if (gameplayHeight <= 1f)
        {
            gameplayHeight = 320f;
        }

        if (orthographicSize <= 0.01f)
        {
            orthographicSize = 10f;
        }
    }

    private void Apply()
    {
        if (targetCamera == null)
        {
            targetCamera = GetComponent<Camera>();
        }

        if (targetCamera == null)
        {
            return;
        }

        // The position is rewritten every frame, so anything else that moves this camera is undone
        // in its next LateUpdate.
        transform.position = fixedPosition;

        targetCamera.orthographic = true;
        targetCamera.orthographicSize = orthographicSize;

        if (gameplayRenderTexture != null)
        {
            targetCamera.targetTexture = gameplayRenderTexture;
        }

        // Both fields are floats, so with the defaults this gives 240 / 320 = 0.75 with no integer
        // truncation.
        targetCamera.aspect = gameplayWidth / gameplayHeight;
    }
}
