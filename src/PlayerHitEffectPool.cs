/*
 * Keeps a list of PlayerHitEffect instances parented under this object and reuses them. Awake
 * creates the starting set, all inactive. Spawn takes the first inactive instance, or creates a
 * new one when all are busy and growth is allowed, then calls its Play. Play activates the effect
 * until it turns itself off.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHitEffectPool : MonoBehaviour
{
    [Header("Pool")]
    [SerializeField]
    private PlayerHitEffect playerHitEffectPrefab;

    [SerializeField]
    private int initialPoolSize = 3;

    [SerializeField]
    private bool allowExpand = true;

    private readonly List<PlayerHitEffect> pooledEffects =
        new List<PlayerHitEffect>();

    private void Awake()
    {
        CreateInitialPool();
    }

    public void Spawn(Vector3 position)
    {
        PlayerHitEffect availableEffect =
            GetAvailableEffect();

        if (availableEffect == null)
        {
            // With growth off and every effect active, the spawn is simply dropped.
            return;
        }

        availableEffect.Play(position);
    }

    private void CreateInitialPool()
    {
        if (playerHitEffectPrefab == null)
        {
            Debug.LogWarning(
                "PlayerHitEffectPool could not create pool because Player Hit Effect Prefab is null.");

            return;
        }

        // With no prefab, the loop is never reached and the pool starts empty.
        for (
            int i = 0;
            i < initialPoolSize;
            i += 1)
        {
            CreateEffect();
        }
    }

    private PlayerHitEffect GetAvailableEffect()
    {
        for (
            int i = 0;
            i < pooledEffects.Count;
            i += 1)
        {
            // Inactive means free. An effect deactivates itself when its animation ends, so
            // activeSelf is the only marker of a busy effect.
            if (!pooledEffects[i]
                .gameObject
                .activeSelf)
            {
                return pooledEffects[i];
            }
        }

        if (!allowExpand)
        {
            return null;
        }

        // New instances stay in the list for good, so the pool never shrinks.
        return CreateEffect();
    }

    private PlayerHitEffect CreateEffect()
    {
        PlayerHitEffect newEffect =
            Instantiate(
                playerHitEffectPrefab,
                transform);

        // Created inactive so it counts as free until Play activates it.
        newEffect.gameObject.SetActive(false);

        pooledEffects.Add(newEffect);

        return newEffect;
    }

    private void OnValidate()
    {
        if (initialPoolSize < 0)
        {
            initialPoolSize = 0;
        }
    }
}
