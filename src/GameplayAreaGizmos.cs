/*
 * Draws the rectangle bounded by left, right, bottom and top as a wire frame in the Scene view
 * whenever gizmos are drawn; no other code here reads these values.
 */
using UnityEngine;

/// <summary>
/// プレイ領域をScene上に緑枠で表示するだけのデバッグ用スクリプト。
/// 
/// 目的:
/// - プレイヤー移動制限、弾削除判定、敵生成判定などの基準になる
///   ゲームプレイ領域をSceneで確認しやすくする。
/// 
/// 注意:
/// - Gameビューには表示されない。
/// - Sceneビューで緑枠として表示される。
/// - 実際の移動制限や削除判定には使われない。
/// </summary>
public class GameplayAreaGizmos : MonoBehaviour
{
    [Header("Gameplay Area")]
    [SerializeField] private float left = -2.5f;
    [SerializeField] private float right = 12.5f;
    [SerializeField] private float bottom = -10f;
    [SerializeField] private float top = 10f;

    [Header("Display")]
    [SerializeField] private Color lineColor = Color.green;

    private void OnDrawGizmos()
    {
        float width = right - left;
        float height = top - bottom;

        // With the defaults the box is 15 wide and 20 high, centred on ((-2.5 + 12.5) / 2, (-10 +
        // 10) / 2) = (5, 0).
        Vector3 center = new Vector3(
            (left + right) * 0.5f,
            (bottom + top) * 0.5f,
            0f
        );

        Vector3 size = new Vector3(width, height, 0f);

        Gizmos.color = lineColor;
        Gizmos.DrawWireCube(center, size);
    }
}
