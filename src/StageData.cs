/*
 * Holds the data for building one stage: number, name, time limit, spawn data, the two background
 * sprites with their transforms and scroll values, background music, intro voice and message
 * timing, and the clear background. Values are set in the Inspector and read through read-only
 * properties. OnValidate keeps numbers in usable ranges whenever the asset is edited. StageManager
 * holds an array of these assets, StageTimer reads the time limit and StageBackgroundController
 * reads the background values.
 */
using UnityEngine;

/// <summary>
/// ScriptableObject that stores stage construction data.
/// ステージ構築データを保持する ScriptableObject。
/// </summary>
[CreateAssetMenu(fileName = "StageData_New", menuName = "PROJECT-S/Stage Data")]
public class StageData : ScriptableObject
{
    /// <summary>
    /// Properties expose the serialized fields below without setters, so other code can read an
    /// asset but not change it.
    /// </summary>
    public int StageNumber => stageNumber;
    public string StageName => stageName;
    public float TimeLimitSeconds => timeLimitSeconds;

    public StageSpawnData StageSpawnData => stageSpawnData;
    public Sprite StageBackgroundA => stageBackgroundA;
    public Sprite StageBackgroundB => stageBackgroundB;
    public Vector3 StageBackgroundAScale => stageBackgroundAScale;
    public Vector3 StageBackgroundBScale => stageBackgroundBScale;
    public Vector3 StageBackgroundAInitialLocalPosition => stageBackgroundAInitialLocalPosition;
    public Vector3 StageBackgroundBInitialLocalPosition => stageBackgroundBInitialLocalPosition;
    public float StageBackgroundScrollSpeed => stageBackgroundScrollSpeed;
    public float StageBackgroundHeight => stageBackgroundHeight;
    public float StageBackgroundBottomY => stageBackgroundBottomY;
    public AudioClip StageBgmClip => stageBgmClip;
    public AudioClip BossBgmClip => bossBgmClip;
    public AudioClip StageIntroVoiceClip => stageIntroVoiceClip;
    public bool StageIntroMessageEnabled => stageIntroMessageEnabled;
    public string StageIntroMessage => stageIntroMessage;
    public int StageIntroMessageDelayFrames => stageIntroMessageDelayFrames;
    public int StageIntroMessageCharacterIntervalFrames => stageIntroMessageCharacterIntervalFrames;
    public int StageIntroMessageHoldFrames => stageIntroMessageHoldFrames;
    public Sprite StageClearBackground => stageClearBackground;

    [Header("Stage Info")]
    [SerializeField] private int stageNumber = 1;
    [SerializeField] private string stageName = "Stage1";

    [Header("Time")]
    [SerializeField] private float timeLimitSeconds = 180.0f;

    [Header("Spawn")]
    [SerializeField] private StageSpawnData stageSpawnData;

    [Header("Background")]
    [SerializeField] private Sprite stageBackgroundA;
    [SerializeField] private Sprite stageBackgroundB;
    [SerializeField] private Vector3 stageBackgroundAScale = Vector3.one;
    [SerializeField] private Vector3 stageBackgroundBScale = Vector3.one;
    /// <summary>
    /// With the defaults, A starts at y 0 and B at y 20, which equals the default height of 20, so
    /// B starts one height above A.
    /// </summary>
    [SerializeField] private Vector3 stageBackgroundAInitialLocalPosition = new Vector3(5f, 0f, 0f);
    [SerializeField] private Vector3 stageBackgroundBInitialLocalPosition = new Vector3(5f, 20f, 0f);
    [SerializeField] private float stageBackgroundScrollSpeed = 4.0f;
    [SerializeField] private float stageBackgroundHeight = 20.0f;
    /// <summary>
    /// The default bottom Y of -20 is the negative of the default height; OnValidate does not check
    /// this value.
    /// </summary>
    [SerializeField] private float stageBackgroundBottomY = -20f;

    [Header("Audio")]
    [SerializeField] private AudioClip stageBgmClip;
    [SerializeField] private AudioClip bossBgmClip;

    [Header("Stage Intro Voice")]
    [SerializeField] private AudioClip stageIntroVoiceClip;

    [Header("Stage Intro Message")]
    [SerializeField] private bool stageIntroMessageEnabled = false;
    [SerializeField] private string stageIntroMessage = "";
    /// <summary>
    /// Intro timings count frames: by default 60 frames of delay, one character every 3 frames,
    /// then 120 frames of hold.
    /// </summary>
    [SerializeField] private int stageIntroMessageDelayFrames = 60;
    [SerializeField] private int stageIntroMessageCharacterIntervalFrames = 3;
    [SerializeField] private int stageIntroMessageHoldFrames = 120;

    [Header("Stage Clear")]
    [SerializeField] private Sprite stageClearBackground;

    /// <summary>
    /// Each rule replaces an out-of-range value, so an asset edited in the editor always stores
    /// usable numbers.
    /// </summary>
    private void OnValidate()
    {
        if (stageNumber < 1)
        {
            stageNumber = 1;
        }

        if (timeLimitSeconds < 1.0f)
        {
            timeLimitSeconds = 1.0f;
        }

        // This runs after the number is clamped, so a blank name with number 0 becomes "Stage1".
        if (string.IsNullOrWhiteSpace(stageName))
        {
            stageName = "Stage" + stageNumber;
        }

        if (stageBackgroundScrollSpeed < 0.0f)
        {
            stageBackgroundScrollSpeed = 0.0f;
        }

        // A zero or negative height is reset to 20 rather than clamped to a minimum.
        if (stageBackgroundHeight <= 0.0f)
        {
            stageBackgroundHeight = 20.0f;
        }

        if (stageIntroMessageDelayFrames < 0)
        {
            stageIntroMessageDelayFrames = 0;
        }

        // At least one frame per character, so a message is never revealed in zero frames.
        if (stageIntroMessageCharacterIntervalFrames < 1)
        {
            stageIntroMessageCharacterIntervalFrames = 1;
        }

        if (stageIntroMessageHoldFrames < 0)
        {
            stageIntroMessageHoldFrames = 0;
        }
    }
}
