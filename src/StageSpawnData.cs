using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScriptableObject that stores stage spawn data.
/// ステージの出現データを保持する ScriptableObject。
/// </summary>
[CreateAssetMenu(fileName = "StageSpawnData_New", menuName = "PROJECT-S/Stage Spawn Data")]
public class StageSpawnData : ScriptableObject
{
    public string StageName => stageName;
    public IReadOnlyList<SpawnEntry> SpawnEntries => spawnEntries;

    [Header("Stage")]
    [SerializeField] private string stageName = "Stage1";

    [Header("Spawn Entries")]
    [SerializeField] private List<SpawnEntry> spawnEntries = new List<SpawnEntry>();

    /// <summary>
    /// Sorts SpawnEntries by SpawnTimeSeconds.
    /// SpawnEntries を SpawnTimeSeconds の昇順に整列する。
    /// </summary>
    private void OnValidate()
    {
        if (spawnEntries == null)
        {
            spawnEntries = new List<SpawnEntry>();
        }

        // The engine calls OnValidate only on the asset, so each entry is clamped from here.
        foreach (SpawnEntry entry in spawnEntries)
        {
            entry?.OnValidate();
        }

        // Keeps the list in ascending spawn time so readers can walk it in order; nulls go to the
        // end.
        spawnEntries.Sort((a, b) =>
        {
            if (a == null && b == null)
            {
                return 0;
            }

            // A null entry sorts after every real entry.
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            // List.Sort is not stable, so entries with equal times may swap order.
            return a.SpawnTimeSeconds.CompareTo(b.SpawnTimeSeconds);
        });
    }
}
