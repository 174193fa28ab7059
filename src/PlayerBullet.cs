/*
 * Moves a player shot in a straight line each frame and deactivates it once it leaves a fixed
 * gameplay rectangle or hits an object carrying an Enemy component. Launch positions and activates
 * the bullet and stores a callback. Deactivate invokes the callback once, which lets an owner such
 * as a pool learn that the bullet is free again.
 */
using System;
using UnityEngine;

public class PlayerBullet : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField]
    private float speed = 20f;

    [Header("Damage")]
    [SerializeField]
    private int damage = 1;

    [Header("Hit Effect")]
    [SerializeField]
    private HitEffect hitEffectPrefab;

    [Header("Life Time")]
    [SerializeField]
    private float deactivateMargin = 1f;

    /// <summary>
    /// Hard-coded gameplay bounds; deactivateMargin widens them on every side.
    /// </summary>
    private readonly float minX = -2.5f;
    private readonly float maxX = 12.5f;
    private readonly float minY = -10f;
    private readonly float maxY = 10f;

    private Vector3 moveDirection = Vector3.up;

    /// <summary>
    /// Cleared before each invocation so one launch triggers the callback at most once.
    /// </summary>
    private Action<PlayerBullet> onDeactivated;

    public int Damage
    {
        get
        {
            return damage;
        }
    }

    private void Update()
    {
        Move();
        DeactivateIfOutOfGameplayArea();
    }

    public void Launch(Vector3 startPosition, Vector3 direction, Action<PlayerBullet> onDeactivatedCallback)
    {
        transform.position = startPosition;
        moveDirection = direction.normalized;
        onDeactivated = onDeactivatedCallback;
        // Points the bullet's up axis along the travel direction so the sprite faces where it
        // moves.
        transform.up = moveDirection;
        gameObject.SetActive(true);
    }

    private void Move()
    {
        transform.position += moveDirection * speed * Time.deltaTime;
    }

    private void DeactivateIfOutOfGameplayArea()
    {
        Vector3 position = transform.position;

        // With the default margin of 1, the bullet survives while x is in -3.5 to 13.5 and y is in
        // -10 to 10 widened to -11 to 11.
        if (position.x < minX - deactivateMargin ||
            position.x > maxX + deactivateMargin ||
            position.y < minY - deactivateMargin ||
            position.y > maxY + deactivateMargin)
        {
            Deactivate();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Enemy targetEnemy = other.GetComponent<Enemy>();

        if (targetEnemy == null)
        {
            return;
        }

        Vector3 hitPosition = transform.position;

        // The effect shows only when TakeDamage reports true, but the bullet is deactivated either
        // way.
        if (targetEnemy.TakeDamage(damage))
        {
            ShowHitEffect(hitPosition);
        }

        Deactivate();
    }

    private void ShowHitEffect(Vector3 hitPosition)
    {
        if (hitEffectPrefab == null)
        {
            Debug.LogWarning("HitEffect Prefab is not assigned to PlayerBullet.");
            return;
        }

        HitEffect effect = Instantiate(hitEffectPrefab);
        effect.Play(hitPosition);
    }

    public void ForceDeactivate()
    {
        Deactivate();
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);

        // The callback is cleared before it is called, so if the callback launches this bullet
        // again, the new callback is kept.
        Action<PlayerBullet> callback = onDeactivated;
        onDeactivated = null;

        if (callback == null)
        {
            return;
        }

        callback(this);
    }
}
