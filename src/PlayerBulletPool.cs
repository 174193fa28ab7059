/*
 * Creates a fixed number of player bullets under this object in Awake and lends out inactive ones.
 * The pool never grows after Awake. TryGetBullets either fills the caller's list with exactly the
 * requested count or leaves it empty. The bullets it returns are still inactive until the caller
 * launches them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerBulletPool : MonoBehaviour
{
    [Header("Pool Settings")]
    [SerializeField]
    private PlayerBullet playerBulletPrefab;

    [SerializeField]
    private int initialPoolSize = 15;

    private readonly List<PlayerBullet> bullets = new List<PlayerBullet>();

    private void Awake()
    {
        CreateInitialPool();
    }

    private void CreateInitialPool()
    {
        if (playerBulletPrefab == null)
        {
            Debug.LogError("PlayerBullet Prefab is not assigned to PlayerBulletPool.");
            return;
        }

        for (int i = 0; i < initialPoolSize; i++)
        {
            CreateBullet();
        }
    }

    private PlayerBullet CreateBullet()
    {
        PlayerBullet bullet = Instantiate(playerBulletPrefab, transform);

        bullet.gameObject.SetActive(false);
        bullets.Add(bullet);

        return bullet;
    }

    /// <summary>
    /// Counts bullets whose GameObject is inactive, which is what the pool treats as free.
    /// </summary>
    public int GetAvailableCount()
    {
        int count = 0;

        for (int i = 0; i < bullets.Count; i++)
        {
            if (!bullets[i].gameObject.activeInHierarchy)
            {
                count++;
            }
        }

        return count;
    }

    public void DeactivateAll()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            PlayerBullet bullet = bullets[i];

            if (bullet == null)
            {
                continue;
            }

            if (!bullet.gameObject.activeInHierarchy)
            {
                continue;
            }

            // ForceDeactivate runs each bullet's deactivation callback, unlike a bare
            // SetActive(false).
            bullet.ForceDeactivate();
        }
    }

    /// <summary>
    /// All or nothing. With 15 pooled and 13 active, asking for 3 returns false with an empty list.
    /// Asking for 0 or fewer returns true with an empty list.
    /// </summary>
    public bool TryGetBullets(int count, List<PlayerBullet> result)
    {
        result.Clear();

        if (count <= 0)
        {
            return true;
        }

        if (GetAvailableCount() < count)
        {
            return false;
        }

        for (int i = 0; i < bullets.Count; i++)
        {
            if (!bullets[i].gameObject.activeInHierarchy)
            {
                result.Add(bullets[i]);

                if (result.Count >= count)
                {
                    return true;
                }
            }
        }

        // Reached only if the scan found fewer bullets than the earlier count did; the list is
        // emptied so no partial result is returned.
        result.Clear();
        return false;
    }
}
