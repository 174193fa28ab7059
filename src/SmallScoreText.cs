/*
 * Provides a floating "+score" label that drifts upward and deactivates itself when its lifetime
 * runs out. Show places the label, sets its text, colour and optional font size, resets the
 * lifetime and activates the object. Update then moves it up at moveSpeedY per second and
 * subtracts frame time from the remaining lifetime. The lifetime is set in frames but converted to
 * seconds at a fixed 60 per second, so it lasts the same real time at any frame rate. The sorting
 * layer and order are pushed to the MeshRenderer in Awake, OnEnable, Show and OnValidate.
 */
using TMPro;
using UnityEngine;

public class SmallScoreText : MonoBehaviour
{
    //60FPS前提でフレーム数を秒数に変換する
    private const float TargetFrameRate = 60f; //クラス全体で共通の値60フレーム固定

    [Header("Life Time")]
    [SerializeField] private int lifeTimeFrames = 30; //表示寿命（例：60＝1秒で表示、30フレーム=0.5秒
    [Header("Movement")]
    [SerializeField] private float moveSpeedY = 1f; //テキストが上に動く速度

    [Header("UI")]
    [SerializeField] private TextMeshPro scoreText; //スコアを表示するTMP

    [Header("Display Color")]
    [SerializeField] private Color normalColor = Color.yellow; //色指定がない時に使う文字色

    [Header("Sorting")]
    [SerializeField] private string sortingLayerName = "UI"; //描画するSorting Layer
    [SerializeField] private int sortingOrder = 20; //Sorting Layer内での描画順

    /// <summary>
    /// Counted down in real seconds by CountDownLifeTime.
    /// </summary>
    private float lifeTimerSeconds; //現在の残り寿命（秒）

    private float LifeTimeSeconds //表示寿命を秒に換算した値
    {
        get
        {
            // For example, 30 frames gives 30 / 60 = 0.5 seconds. 0 frames gives 0 seconds, and
            // the label then hides on its first Update.
            return lifeTimeFrames / TargetFrameRate; //フレーム数を60で割って秒数にする
        }
    }

    private void Awake() //Awakeはゲーム再生が始まった瞬間に一度だけ再生される
    {
        ApplySorting(); //描画順を反映する
    }

    private void OnEnable()　//さらにオブジェクトが有効になるたびに実行される
    {
        ResetLifeTimer(); //リセットLIFETIME関数呼ぶ
        ApplySorting(); //描画順を反映する
    }

    private void Update() //毎フレーム呼ばれる
    {
        Move(); //上に移動させる
        CountDownLifeTime(); //残り寿命を減らす
    }

    public void Show(int score, Vector3 worldPosition) //スコアとワールド座標を指定して表示する
    {
        // -1 means "keep the current font size", because only positive sizes are applied further
        // down.
        Show(score, worldPosition, -1);

        //フォントサイズと色は既定の値を使う
    }

    //フォントサイズを指定して表示する。色は既定の値を使う
    public void Show(int score, Vector3 worldPosition, int fontSize)
    {
        Show(score, worldPosition, fontSize, normalColor);
    }

    //フォントサイズと色を指定して表示する
    public void Show(int score, Vector3 worldPosition, int fontSize, Color textColor)
    {
        transform.position = worldPosition; //指定した位置に表示する

        // This reset matters when the object is already active: SetActive(true) does not run
        // OnEnable again, so a reused label would otherwise keep its old, shorter lifetime.
        ResetLifeTimer(); //寿命をリセットする

        if (scoreText != null) //TMPが設定されていた場合
        {
            scoreText.text = "+" + score.ToString(); //「+20」のように表示する
            scoreText.color = textColor; //テキスト色変更

            // 0 or a negative size leaves the TMP's existing fontSize unchanged.
            if (fontSize > 0) //フォントサイズが指定された場合だけ変更する
            {
                scoreText.fontSize = fontSize;
            }
        }

        ApplySorting(); //描画順を反映する
        // If the object was inactive, this runs OnEnable, which resets the timer and sorting a
        // second time to the same values.
        gameObject.SetActive(true); //このゲームオブジェクトを有効にして表示する
    }

    private void ResetLifeTimer() //残り寿命を初期値（秒）に戻す
    {
        lifeTimerSeconds = LifeTimeSeconds;
    }

    private void Move() //上に移動させる関数
    {
        // The movement is scaled by frame time, so a moveSpeedY of 1 rises one world unit per
        // second whatever the frame rate.
        transform.position += Vector3.up * moveSpeedY * Time.deltaTime; //毎秒moveSpeedYの速さで上に動かす
    }

    private void CountDownLifeTime() //残り寿命を減らす関数
    {
        lifeTimerSeconds -= Time.deltaTime; //経過時間分だけ残り寿命を減らす
        // Using <= means a lifetime of exactly zero also hides the label.
        if (lifeTimerSeconds <= 0f) //寿命が尽きた場合
        {
            gameObject.SetActive(false); //このゲームオブジェクトを非表示にする
        }
    }

    private void ApplySorting() //MeshRendererに描画順を設定する
    {
        // The renderer is looked up on each call rather than cached, so it also works in
        // OnValidate before Awake has run.
        MeshRenderer renderer = GetComponent<MeshRenderer>(); //同じオブジェクトのMeshRendererを取得

        if (renderer == null) //MeshRendererがない場合
        {
            return;
        }

        renderer.sortingLayerName = sortingLayerName; //Sorting Layerを設定
        renderer.sortingOrder = sortingOrder; //描画順を設定
    }

    private void OnValidate() //Inspectorで値が変更された時に呼ばれる
    {
        // The clamps in OnValidate keep the lifetime non-negative and stop the label from sinking
        // instead of rising.
        if (lifeTimeFrames < 0) //負のフレーム数は0にする
        {
            lifeTimeFrames = 0;
        }

        if (moveSpeedY < 0f) //負の速度は0にする
        {
            moveSpeedY = 0f;
        }

        ApplySorting(); //描画順を反映する
    }
}
