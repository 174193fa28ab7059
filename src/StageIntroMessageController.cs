/*
 * A singleton that types a stage intro message into a TMP label one character at a time, holds it,
 * then hides it. PlayIntro(StageData) unpacks the StageData fields into the value overload. That
 * overload stops any running intro, checks its inputs, clamps the frame counts and starts the
 * coroutine. All timing is counted in rendered frames, not seconds. StopIntro and OnDisable cancel
 * the coroutine and blank the label.
 */
using System.Collections;
using TMPro;
using UnityEngine;

//ステージ開始直後に通常UI中央付近にメッセージを表示するクラス
public class StageIntroMessageController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TextMeshProUGUI messageText;

    [Header("Debug")]
    [SerializeField] private bool logMissingReference = true;

    public static StageIntroMessageController Instance { get; private set; }

    private Coroutine introCoroutine;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // A second instance destroys its whole GameObject, and Instance keeps pointing at the
            // first.
            Destroy(gameObject);
            return;
        }

        Instance = this;

        // The label starts hidden, so nothing shows until PlayIntro is called.
        HideImmediately();
    }

    private void OnDisable()
    {
        StopIntro();
    }

    /// <summary>
    /// 現在ステージの StageData を使って、ステージ開始メッセージを再生する。
    /// </summary>
    public void PlayIntro(StageData stageData)
    {
        if (stageData == null)
        {
            // A null StageData acts as a stop request.
            StopIntro();
            return;
        }

        PlayIntro(
            stageData.StageIntroMessageEnabled,
            stageData.StageIntroMessage,
            stageData.StageIntroMessageDelayFrames,
            stageData.StageIntroMessageCharacterIntervalFrames,
            stageData.StageIntroMessageHoldFrames
        );
    }

    /// <summary>
    /// 実値を直接指定して、ステージ開始メッセージを再生する。
    /// </summary>
    public void PlayIntro(
        bool enabled,
        string message,
        int delayFrames,
        int characterIntervalFrames,
        int holdFrames
    )
    {
        // Stopping first means a disabled or blank message still clears any message already
        // showing.
        StopIntro();

        if (!enabled)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        if (messageText == null)
        {
            if (logMissingReference)
            {
                Debug.LogWarning("StageIntroMessageController: Message Text is not assigned.");
            }

            return;
        }

        int safeDelayFrames = Mathf.Max(0, delayFrames);
        // The interval is at least 1 frame so each character stays visible. The delay and hold may
        // be 0.
        int safeCharacterIntervalFrames = Mathf.Max(1, characterIntervalFrames);
        int safeHoldFrames = Mathf.Max(0, holdFrames);

        introCoroutine = StartCoroutine(
            PlayIntroCoroutine(
                message,
                safeDelayFrames,
                safeCharacterIntervalFrames,
                safeHoldFrames
            )
        );
    }

    /// <summary>
    /// 再生中のメッセージを停止し、非表示にする。
    /// </summary>
    public void StopIntro()
    {
        if (introCoroutine != null)
        {
            StopCoroutine(introCoroutine);
            introCoroutine = null;
        }

        HideImmediately();
    }

    public void HideImmediately()
    {
        if (messageText == null)
        {
            return;
        }

        messageText.text = "";
        messageText.gameObject.SetActive(false);
    }

    private IEnumerator PlayIntroCoroutine(
        string message,
        int delayFrames,
        int characterIntervalFrames,
        int holdFrames
    )
    {
        // For example, "GO!" with a delay of 30, an interval of 2 and a hold of 60 gives: wait 30
        // frames, "G", wait 2, "GO", wait 2, "GO!", wait 60, then hide.
        yield return WaitFrames(delayFrames);

        messageText.gameObject.SetActive(true);
        messageText.text = "";

        for (int i = 0; i < message.Length; i++)
        {
            messageText.text = message.Substring(0, i + 1);

            // There is no wait after the last character, so the hold starts right away.
            if (i < message.Length - 1)
            {
                yield return WaitFrames(characterIntervalFrames);
            }
        }

        yield return WaitFrames(holdFrames);

        HideImmediately();

        // Cleared only after the final hide. A StopIntro during playback clears it instead.
        introCoroutine = null;
    }

    private IEnumerator WaitFrames(int frameCount)
    {
        for (int i = 0; i < frameCount; i++)
        {
            // Each null yield waits one frame.
            yield return null;
        }
    }
}
