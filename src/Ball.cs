/*
 * Projectile fired from a start point so that it reaches a chosen point after a fixed flight time,
 * then breaks one block when it hits. Shoot sets the launch velocity and arms the ball.
 * OnCollisionEnter records, among the blocks touched, the one with the contact closest to the
 * ball's position at the previous physics step. FixedUpdate then settles that hit once, explodes a
 * block if its colour matches, and disarms the ball, so any later contacts are ignored.
 */
using UnityEngine;

public sealed class Ball : Recyclable<Ball> {

    MeshRenderer meshRenderer;
    Collider myCollider;
    Rigidbody body;

    int color;

    bool canDestroy;
    bool targetIsRightColor;
    Block target;

    float minCollidedDistance;
    Block collidedBlock;
    Vector3 lastPosition;

    protected override void Awake() {
        base.Awake();
        meshRenderer = GetComponent<MeshRenderer>();
        myCollider = GetComponent<Collider>();
        body = GetComponent<Rigidbody>();
        // Puts the ball in its hidden, non-simulated state until Shoot is called.
        OnDisabled();
    }
    protected override void OnEnabled() {
        meshRenderer.enabled = true;
        myCollider.enabled = true;
        collidedBlock = null;
    }
    protected override void OnDisabled() {
        meshRenderer.enabled = false;
        myCollider.enabled = false;
        body.isKinematic = true;
        enabled = false;
    }

    /// <summary>
    /// The colour match against the target is taken here, at shoot time, not when the ball arrives.
    /// </summary>
    public void Shoot(float scale, int color, Vector3 origin, Vector3 destination, Block target) {

        this.target = target;
        targetIsRightColor = target != null && target.GetColor() == color;

        this.color = color;
        meshRenderer.material.color = Tower.GetColor(color);
        transform.localScale = new Vector3(scale, scale, scale);
        transform.position = origin;

        // Flight time is fixed at 0.3 s. Each axis is displacement divided by time, and y also
        // adds -0.5·g·t to cancel the drop under gravity. For example, with a level shot and
        // gravity -9.81, vy = 0.5·9.81·0.3 ≈ 1.47.
        Vector3 shootVelocity = Vector3.zero;
        shootVelocity.x = (destination.x - origin.x) / 0.3f;
        shootVelocity.z = (destination.z - origin.z) / 0.3f;
        shootVelocity.y = (destination.y - origin.y) / 0.3f - 0.5f * Physics.gravity.y * 0.3f;

        body.velocity = shootVelocity;
        body.isKinematic = false;
        enabled = true;

        canDestroy = true;

    }

    void OnCollisionEnter(Collision collision) {
        if (!canDestroy) return;
        Block block = collision.gameObject.GetComponent<Block>();
        if (block == null) return;
        // Squared distance from each contact to the ball's position at the previous physics step;
        // the smallest one is used to rank this block.
        float min = float.PositiveInfinity;
        foreach (ContactPoint cPoint in collision.contacts) {
            float d = (cPoint.point - lastPosition).sqrMagnitude;
            if (d < min) {
                min = d;
            }
        }
        // Several blocks can be hit before the next FixedUpdate; the one whose contact is nearest
        // to the previous position wins.
        if (collidedBlock == null || min < minCollidedDistance) {
            minCollidedDistance = min;
            collidedBlock = block;
        }
    }

    void FixedUpdate() {
        if (!canDestroy) return;
        // Recorded before the hit check so OnCollisionEnter compares contacts against the position
        // at the previous physics step.
        lastPosition = transform.position;
        if (collidedBlock == null) return;
        canDestroy = false;
        // A matching target explodes even when the block actually struck is a different one.
        // Explode returns false for kinematic blocks, so the next check is tried.
        if (targetIsRightColor && target.Explode()) {
            Kill();
            Device.Vibrate(Parameters.VIBRATION_ON_BALL_BLOCK_COLLISION);
        } else if (collidedBlock && collidedBlock.GetColor() == color && collidedBlock.Explode()) {
            Kill();
            Device.Vibrate(Parameters.VIBRATION_ON_BALL_BLOCK_COLLISION);
        } else {
            Device.Vibrate(Parameters.VIBRATION_ON_BALL_BLOCK_WRONG_COLLISION);
        }
    }

    void Update() {
        if (transform.position.y < -10) {
            Kill();
        }
    }

    protected override int GetCacheCount() {
        return 1;
    }

}
