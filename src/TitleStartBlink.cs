/*
 * Blinks a TMP label by flipping its enabled flag every blinkIntervalSeconds. OnEnable restarts
 * the label visible with a zero timer.
 */
using TMPro;
using UnityEngine;

//Title画面のPRESS Z TO STARTを点滅させる
public class TitleStartBlink : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI targetText;
    [SerializeField] private float blinkIntervalSeconds = 1.0f;

    private float timer;
    private bool isVisible = true;

    private void Reset()
    {
        targetText = GetComponent<TextMeshProUGUI>();
    }

    private void Awake()
    {
        if (targetText == null)
        {
            targetText = GetComponent<TextMeshProUGUI>();
        }
    }

    private void OnEnable()
    {
        timer = 0f;
        isVisible = true;
        ApplyVisible();
    }

    private void Update()
    {
        timer += Time.deltaTime;

        // With a 1.0-second interval the label shows for 1 second, then hides for 1 second.
        // Setting the timer to 0 drops any overshoot, and an interval of 0 or less toggles on
        // every frame.
        if (timer >= blinkIntervalSeconds)
        {
            timer = 0f;
            isVisible = !isVisible;
            ApplyVisible();
        }
    }

    private void ApplyVisible()
    {
        if (targetText == null)
        {
            return;
        }

        //SetActiveではなく有効化・無効化だけをして、Script自体は動かし続ける。
        targetText.enabled = isVisible;
    }
}
