/*
 * Runs in both edit mode and play mode. Each LateUpdate fits a RectTransform of fixed reference
 * size inside its parent by scaling it uniformly and centering it. The scale is the smaller of the
 * width and height ratios, so the whole reference area stays visible, with empty bars on the
 * longer side. Anchors, pivot, position, size and scale are each written only when they differ
 * from their target values.
 */
using UnityEngine;

[ExecuteAlways]
public class FixedAspectRootController : MonoBehaviour
{
    [Header("Target")]
    [SerializeField] private RectTransform targetRoot;

    [Header("Reference Size")]
    [SerializeField] private float referenceWidth = 400f;
    [SerializeField] private float referenceHeight = 320f;

    private RectTransform parentRectTransform;

    private void Awake()
    {
        AutoAssign();
    }

    private void OnEnable()
    {
        AutoAssign();
    }

    private void LateUpdate()
    {
        ApplyAspectScale();
    }

    private void AutoAssign()
    {
        if (targetRoot == null)
        {
            // The `as` cast yields null when this object has no RectTransform, and
            // ApplyAspectScale then does nothing.
            targetRoot = transform as RectTransform;
        }

        if (targetRoot != null)
        {
            parentRectTransform = targetRoot.parent as RectTransform;
        }
    }

    private void ApplyAspectScale()
    {
        if (targetRoot == null)
        {
            return;
        }

        if (parentRectTransform == null)
        {
            // While the parent is still unresolved, the lookup is retried every frame.
            parentRectTransform = targetRoot.parent as RectTransform;
        }

        if (parentRectTransform == null)
        {
            return;
        }

        float parentWidth = parentRectTransform.rect.width;
        float parentHeight = parentRectTransform.rect.height;

        // A parent with zero or negative size, such as one not yet laid out, is skipped so the
        // scale never becomes zero or negative.
        if (parentWidth <= 0f || parentHeight <= 0f)
        {
            return;
        }

        float scaleByWidth = parentWidth / referenceWidth;
        float scaleByHeight = parentHeight / referenceHeight;

        // Example: a 1920x1080 parent gives 4.8 by width and 3.375 by height. The scale is 3.375,
        // so the content is 1350x1080, centered with 285 px bars on each side.
        float scale = Mathf.Min(scaleByWidth, scaleByHeight);

        Vector2 center = new Vector2(0.5f, 0.5f);
        Vector2 referenceSize = new Vector2(referenceWidth, referenceHeight);
        Vector3 scaleVector = new Vector3(scale, scale, 1f);

        if (targetRoot.anchorMin != center)
        {
            targetRoot.anchorMin = center;
        }

        if (targetRoot.anchorMax != center)
        {
            targetRoot.anchorMax = center;
        }

        if (targetRoot.pivot != center)
        {
            targetRoot.pivot = center;
        }

        if (targetRoot.anchoredPosition != Vector2.zero)
        {
            targetRoot.anchoredPosition = Vector2.zero;
        }

        // A small tolerance means size and scale are only rewritten when they are off by more than
        // float noise.
        if ((targetRoot.sizeDelta - referenceSize).sqrMagnitude > 0.01f)
        {
            targetRoot.sizeDelta = referenceSize;
        }

        if ((targetRoot.localScale - scaleVector).sqrMagnitude > 0.0001f)
        {
            targetRoot.localScale = scaleVector;
        }
    }

    private void OnValidate()
    {
        // Values of 1 or less are reset to the defaults, which keeps the divisions in
        // ApplyAspectScale meaningful.
        if (referenceWidth <= 1f)
        {
            referenceWidth = 400f;
        }

        if (referenceHeight <= 1f)
        {
            referenceHeight = 320f;
        }

        AutoAssign();
    }
}
