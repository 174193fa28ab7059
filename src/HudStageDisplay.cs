/*
 * Shows the current stage number on a TextMeshPro label as the prefix followed by the number.
 * OnEnable and Start always rewrite the label. Update polls the stage number every frame and
 * rewrites only when it differs from lastDisplayedStageNumber, which SetStageText keeps up to
 * date. The number comes from StageManager.Instance, or is 1 when no instance exists.
 */
using TMPro;   //TextMeshPro を使うための名前空間
using UnityEngine;

//ゲーム中の上部情報表示のうち、現在ステージ番号を担当するクラス。
//プレイ中の画面上部に STAGE 表示を出し続ける。
public class HudStageDisplay : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TextMeshProUGUI stageText; //ステージ番号を表示するTMPテキスト
    [Header("Display")]
    [SerializeField] private string prefix = "STAGE "; //ステージ番号の前に付ける文字

    [Header("Debug")]
    [SerializeField] private bool logRefresh; //更新処理を通ったタイミングでデバッグログを出すかどうか

    /// <summary>
    /// The starting value -1 differs from the fallback 1 returned by GetCurrentStageNumber, so the
    /// first poll is never mistaken for an already shown number.
    /// </summary>
    private int lastDisplayedStageNumber = -1;  //最後に表示したステージ番号。

    private void Awake()
    {
        if (stageText == null) //Inspectorで登録してない場合
        {
            // If there is no TMP component here either, stageText stays null and SetStageText only
            // logs a warning.
            stageText = GetComponent<TextMeshProUGUI>();    //Script自身についてるTMPをそのまま使う設定。
        }
    }
    
    private void OnEnable()
    {
        ForceRefreshStageText();    //この項目（HudStageDisplayScriptをセットした項目）が有効化された時にForceRefreshStageText()を強制的に行う
    }

    private void Start()
    {
        // This repeats the OnEnable refresh after the scene's Awake and OnEnable calls have run,
        // so a StageManager.Instance set up during them is picked up.
        ForceRefreshStageText();    //ForceRefreshStageText()を強制的に実行する
    }

    private void Update()
    {
        RefreshIfStageChanged();    //RefreshIfStageChanged関数を呼び出す、Updateはフレーム毎に処理
    }
    
    private void RefreshIfStageChanged() //ステージ番号が変わった時だけ書き換える
    {
        int currentStageNumber = GetCurrentStageNumber();   //現在のステージ番号 = ステージ番号呼び出す関数実行
        
        // A string is built only when the number changes, not on every frame.
        if (currentStageNumber == lastDisplayedStageNumber) //表示中の番号と同じだった場合は戻る
        {
            return;
        }
        
        SetStageText(currentStageNumber);   //SETTEXTというステージ番号を文字に変換して最終的に出力する関数に呼び出した値を渡す
    }

    /// <summary>
    /// Unlike RefreshIfStageChanged, this writes even when the number is unchanged.
    /// </summary>
    public void ForceRefreshStageText() //現在のステージ番号に強制的に更新する
    {
        SetStageText(GetCurrentStageNumber());   //SETTEXTというステージ番号を文字に変換して最終的に出力する関数に呼び出した値を渡す
    }

    private int GetCurrentStageNumber() //現在ステージのカウントを返す関数
    {
        if (StageManager.Instance != null) //StageManagerのインスタンスが存在したら
        {
            return StageManager.Instance.CurrentStageNumber; //そのままゲーム中のステージ変数の値を返す
        }

        // The fallback keeps the label showing a valid stage when no StageManager is present.
        return 1;   //それ以外 1を入れる
    }

    private void SetStageText(int stageNumber) //ステージ番号をTMP変換・UI表示にするScript
    {
        if (stageText == null)  //Stage Text InspectorにTMPが入ってなかった時
        {
            Debug.LogWarning("Stage Text is not assigned to HudStageDisplay."); //ログ表示を行う
            // lastDisplayedStageNumber is not updated on this path, so RefreshIfStageChanged calls
            // back here on every frame.
            return;
        }

        lastDisplayedStageNumber = stageNumber; //呼び出したステージ番号を変数に入れる

        // For example, the prefix "STAGE " and the number 3 give "STAGE 3".
        stageText.text = prefix + stageNumber.ToString(); //stageText（TMP）に文字を表示するTmpでステージを表示するには、prefixの文字を接続する

        if (logRefresh) //下のデバック表示がONになっていた時
        {
            Debug.Log("HudStageDisplay refreshed. Stage: " + stageNumber); //ステージ番号をログ表示する
        }
    }
}
