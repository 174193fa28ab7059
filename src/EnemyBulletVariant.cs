/*
 * Asset type that holds one enemy bullet look: sprite, tint, scale, collider radius, spin and
 * direction-alignment settings. Instances are created from the Create menu and passed as the
 * variant argument of the EnemyBulletPool spawn methods, which also accept null. Fields are
 * exposed only through read-only properties, so code can read a variant but not change it.
 * OnValidate keeps scale components, radius and spin speed from going negative.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "PROJECT-S/Enemy Bullet Variant", fileName = "EnemyBulletVariant")]
public class EnemyBulletVariant : ScriptableObject
{
    [Header("Visual")]
    [SerializeField]
    private Sprite sprite;

    [SerializeField]
    private Color color = Color.white;

    [SerializeField]
    private Vector3 visualScale = Vector3.one;

    [Header("Collision")]
    [SerializeField]
    private float colliderRadius = 0.0625f;

    [Header("Rotation")]
    [SerializeField]
    private bool rotateVisual = true;

    [SerializeField]
    private float rotateSpeedDegrees = 720f;

    [Header("Direction Alignment")]
    [SerializeField]
    private bool alignVisualToDirection = false;

    /// <summary>
    /// Added on top of the direction angle when the visual is aligned to the travel direction, to
    /// match how the sprite is drawn.
    /// </summary>
    [SerializeField]
    private float visualAngleOffsetDegrees = 0f;

    public Sprite Sprite
    {
        get
        {
            return sprite;
        }
    }

    public Color Color
    {
        get
        {
            return color;
        }
    }

    public Vector3 VisualScale
    {
        get
        {
            return visualScale;
        }
    }

    public float ColliderRadius
    {
        get
        {
            return colliderRadius;
        }
    }

    public bool RotateVisual
    {
        get
        {
            return rotateVisual;
        }
    }

    public float RotateSpeedDegrees
    {
        get
        {
            return rotateSpeedDegrees;
        }
    }

    public bool AlignVisualToDirection
    {
        get
        {
            return alignVisualToDirection;
        }
    }

    public float VisualAngleOffsetDegrees
    {
        get
        {
            return visualAngleOffsetDegrees;
        }
    }

    /// <summary>
    /// Each negative value is raised to 0 rather than flipped, so a scale of (-1, 2, 1) becomes (0,
    /// 2, 1).
    /// </summary>
    private void OnValidate()
    {
        if (visualScale.x < 0f)
        {
            visualScale.x = 0f;
        }

        if (visualScale.y < 0f)
        {
            visualScale.y = 0f;
        }

        if (visualScale.z < 0f)
        {
            visualScale.z = 0f;
        }

        if (colliderRadius < 0f)
        {
            colliderRadius = 0f;
        }

        if (rotateSpeedDegrees < 0f)
        {
            rotateSpeedDegrees = 0f;
        }
    }
}
