/*
 * Shows the StageTimer's remaining time as the prefix plus a whole-second count padded to at least
 * three digits. While enabled it is subscribed to TimeChanged, and it unsubscribes on disable. On
 * enable it also redraws at once from RemainingSeconds, so the label is correct before the first
 * event arrives.
 */
using TMPro;
using UnityEngine;

//TMPを置いてタイマーの現在の値をUIに表示する。
public class HudTimeDisplay : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private StageTimer stageTimer; //残り時間を通知してくれるタイマー

    [SerializeField] private TextMeshProUGUI timeText; //残り時間を表示するTMPテキスト

    [Header("Display")]
    [SerializeField] private string prefix = "TIME  "; //大文字で開始TIME

    private void Awake()    //ゲーム開始時に1回だけで、まだ動いていない状態で行う
    {
        if (timeText == null)
        {
            timeText = GetComponent<TextMeshProUGUI>(); //Inspectorでtimetextに何も登録されていなかった場合、スクリプトが付いているオブジェクトと同じところにあるTMPを取得してそのまま使う。
        }
    }

    private void OnEnable() //オブジェクトが有効になる時に1回呼ばれる
    {
        if (stageTimer != null) //stagetimerが登録されている時
        {
            stageTimer.TimeChanged += UpdateTimeText; //タイムが変更されるたびにUpdateTimeTextを実行するよう登録する
            // A TimeChanged event may not fire before the next change, so the current value is
            // drawn now.
            UpdateTimeText(stageTimer.RemainingSeconds); //ゲーム開始時に表示を合わせる初期化で実行させる
        }
    }

    private void OnDisable()//表示を消す時
    {
        if (stageTimer != null) //stagetimerの代入があるかどうか比べる
        {
            // This pairs with the subscription in OnEnable, so repeated enable and disable cycles
            // never stack duplicate handlers.
            stageTimer.TimeChanged -= UpdateTimeText; //登録を解除する
        }
    }

    private void UpdateTimeText(float remainingSeconds) //TMPの値を更新する関数、残り秒数を受け取る
    {
        if (timeText == null) //何か代入されてるかどうか確認して入ってなかったらなにもせずにreturn
        {
            return;
        }

        // Rounding up keeps a partial second showing. For example, 12.1 becomes 13 and 0.2 becomes
        // 1, so 0 appears only when time has actually run out.
        int displaySeconds = Mathf.CeilToInt(remainingSeconds); //remainingsecondsを切り上げて整数にしてdisplayseconds渡す
        // A negative remaining time, such as -0.5, rounds up to 0 and is held at 0.
        displaySeconds = Mathf.Max(0, displaySeconds); //timerの表示が0より大きい値になるかどうか確認　してなければ0を表示する

        // "000" pads to at least three digits, so 7 seconds gives "TIME  007". A value of 1234 is
        // shown in full as "1234".
        timeText.text = prefix + displaySeconds.ToString("000"); //ｔmptextにはprefix＋displyconedsをstringに変えた値を表示してくれるように書き込む
    }
}
