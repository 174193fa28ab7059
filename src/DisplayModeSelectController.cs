/*
 * This shows a display-mode picker at startup and hides the title canvas until the player picks a
 * mode. Each button requests a resolution through Screen.SetResolution and starts a coroutine. The
 * coroutine waits two frames, logs the requested and actual screen state, clears the static
 * IsSelectingDisplayMode flag, hides the picker and reactivates the title canvas. Other classes
 * can read the static flag to tell whether the picker is open. hasSelectedDisplayMode lets only
 * the first click of each showing run that completion.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DisplayModeSelectController : MonoBehaviour
{
    /// <summary>
    /// This is static, so it is shared by all instances and outlives this object. OnDestroy clears
    /// it so it cannot stay true after the picker is gone.
    /// </summary>
    public static bool IsSelectingDisplayMode { get; private set; }

    [Header("Canvas")]
    [SerializeField] private GameObject displayModeSelectCanvas;
    [SerializeField] private GameObject titleCanvas;

    [Header("Buttons")]
    [SerializeField] private Button fullScreenButton;
    [SerializeField] private Button window400Button;
    [SerializeField] private Button window800Button;
    [SerializeField] private Button window1200Button;
    [SerializeField] private Button window1600Button;

    [Header("Full Screen")]
    [SerializeField] private FullScreenMode fullScreenMode = FullScreenMode.FullScreenWindow;

    [Header("Startup")]
    [SerializeField] private bool showOnStartup = true;
    [SerializeField] private bool hideTitleCanvasUntilSelected = true;

    [Header("Debug")]
    [SerializeField] private bool logDisplayModeChanges = true;

    /// <summary>
    /// This is set at the start of the completion coroutine. Coroutines started by later clicks
    /// exit immediately.
    /// </summary>
    private bool hasSelectedDisplayMode = false;

    private void Awake()
    {
        // This must run before ShowDisplayModeSelect so the canvases that method toggles are
        // already assigned.
        AutoAssignCanvasIfNeeded();

        RegisterButtonEvents();

        if (showOnStartup)
        {
            ShowDisplayModeSelect();
        }
        else
        {
            // When the picker is not shown, IsSelectingDisplayMode stays false and the title
            // canvas is left as it is.
            HideDisplayModeSelect();
        }
    }

    private void OnDestroy()
    {
        IsSelectingDisplayMode = false;
        UnregisterButtonEvents();
    }

    private void AutoAssignCanvasIfNeeded()
    {
        if (displayModeSelectCanvas == null)
        {
            // With nothing assigned, the picker is this GameObject itself, so hiding the picker
            // deactivates this object.
            displayModeSelectCanvas = gameObject;
        }

        if (titleCanvas == null)
        {
            // The lookup uses the exact name "TitleCanvas". GameObject.Find only finds active
            // objects, so the title canvas must be active when Awake runs.
            GameObject foundTitleCanvas = GameObject.Find("TitleCanvas");

            if (foundTitleCanvas != null)
            {
                titleCanvas = foundTitleCanvas;
            }
        }
    }

    private void RegisterButtonEvents()
    {
        if (fullScreenButton != null)
        {
            // The same method groups are removed in UnregisterButtonEvents, which runs in
            // OnDestroy.
            fullScreenButton.onClick.AddListener(SelectFullScreen);
        }

        if (window400Button != null)
        {
            window400Button.onClick.AddListener(SelectWindow400);
        }

        if (window800Button != null)
        {
            window800Button.onClick.AddListener(SelectWindow800);
        }

        if (window1200Button != null)
        {
            window1200Button.onClick.AddListener(SelectWindow1200);
        }

        if (window1600Button != null)
        {
            window1600Button.onClick.AddListener(SelectWindow1600);
        }
    }

    private void UnregisterButtonEvents()
    {
        if (fullScreenButton != null)
        {
            fullScreenButton.onClick.RemoveListener(SelectFullScreen);
        }

        if (window400Button != null)
        {
            window400Button.onClick.RemoveListener(SelectWindow400);
        }

        if (window800Button != null)
        {
            window800Button.onClick.RemoveListener(SelectWindow800);
        }

        if (window1200Button != null)
        {
            window1200Button.onClick.RemoveListener(SelectWindow1200);
        }

        if (window1600Button != null)
        {
            window1600Button.onClick.RemoveListener(SelectWindow1600);
        }
    }

    private void ShowDisplayModeSelect()
    {
        IsSelectingDisplayMode = true;
        hasSelectedDisplayMode = false;

        if (displayModeSelectCanvas != null)
        {
            displayModeSelectCanvas.SetActive(true);
        }

        if (hideTitleCanvasUntilSelected && titleCanvas != null)
        {
            titleCanvas.SetActive(false);
        }
    }

    private void HideDisplayModeSelect()
    {
        if (displayModeSelectCanvas != null)
        {
            displayModeSelectCanvas.SetActive(false);
        }
    }

    private void SelectFullScreen()
    {
        // Full screen uses the monitor's current resolution rather than a fixed size.
        int fullScreenWidth = Screen.currentResolution.width;
        int fullScreenHeight = Screen.currentResolution.height;

        ApplyDisplayMode(
            fullScreenWidth,
            fullScreenHeight,
            fullScreenMode,
            "FULL SCREEN"
        );
    }

    private void SelectWindow400()
    {
        // All four window sizes keep a 5:4 ratio, matching the 400x320 reference that
        // FixedAspectRootController fits its content to.
        SelectWindowedResolution(400, 320);
    }

    private void SelectWindow800()
    {
        SelectWindowedResolution(800, 640);
    }

    private void SelectWindow1200()
    {
        SelectWindowedResolution(1200, 960);
    }

    private void SelectWindow1600()
    {
        SelectWindowedResolution(1600, 1280);
    }

    private void SelectWindowedResolution(int width, int height)
    {
        ApplyDisplayMode(
            width,
            height,
            FullScreenMode.Windowed,
            $"WINDOW {width} x {height}"
        );
    }

    private void ApplyDisplayMode(
        int width,
        int height,
        FullScreenMode mode,
        string label
    )
    {
        if (logDisplayModeChanges)
        {
            Debug.Log(
                "[DisplayModeSelectController] Apply display mode: "
                + label + ", "
                + "Width=" + width + ", "
                + "Height=" + height + ", "
                + "Mode=" + mode
            );
        }

        // The resolution is requested before the selection guard. A second click during the
        // two-frame wait still changes the resolution, while its coroutine returns at once.
        Screen.SetResolution(
            width,
            height,
            mode
        );

        StartCoroutine(
            CompleteSelectionAfterResolutionChangeCoroutine(
                width,
                height,
                mode,
                label
            )
        );
    }

    private IEnumerator CompleteSelectionAfterResolutionChangeCoroutine(
        int requestedWidth,
        int requestedHeight,
        FullScreenMode requestedMode,
        string label
    )
    {
        // Only the first selection per showing completes. ShowDisplayModeSelect clears this flag
        // again.
        if (hasSelectedDisplayMode)
        {
            yield break;
        }

        hasSelectedDisplayMode = true;

        // Screen.SetResolution() は Unity 側の反映が1フレーム遅れることがあるため、
        // 1フレーム待ってから実際の Screen.width / Screen.height / Screen.fullScreen を確認する。
        yield return null;

        // A second frame is also awaited, so the values logged below are read two frames after the
        // request.
        yield return null;

        if (logDisplayModeChanges)
        {
            Debug.Log(
                "[DisplayModeSelectController] Applied display mode: "
                + label + ", "
                + "Requested="
                + requestedWidth + "x" + requestedHeight
                + " " + requestedMode + ", "
                + "Actual="
                + Screen.width + "x" + Screen.height
                + ", "
                + "FullScreen="
                + Screen.fullScreen
                + ", "
                + "FullScreenMode="
                + Screen.fullScreenMode
            );
        }

        // The flag is cleared before the picker is hidden, so readers see selection as finished
        // once the title canvas returns.
        IsSelectingDisplayMode = false;
        HideDisplayModeSelect();

        if (titleCanvas != null)
        {
            titleCanvas.SetActive(true);
        }
    }
}
