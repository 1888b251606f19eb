/*
 * Tower block that sits locked and kinematic until activated, then tracks its floor as it drops,
 * explodes into same-colour neighbours, and floats once it has left the tower. Every block
 * registers in a static set, so model and colour changes can be applied to all of them at once.
 * Place positions and colours the block, and Activate hands it to physics. After that, FixedUpdate
 * reports falls and knock-offs to Tower and applies buoyancy. Explode spreads along touching
 * same-colour blocks through short delays and pushes blocks of other colours away.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class Block : Recyclable<Block> {

    private static readonly HashSet<Block> allBlocks = new HashSet<Block>();
    /// <summary>
    /// Read in Awake, so blocks created after SetBlockModel use the selected mesh.
    /// </summary>
    private static int modelSelected;

    [SerializeField] Mesh[] models;

    MeshRenderer meshRenderer;
    Collider myCollider;
    Rigidbody body;
    ParticleSystem particles;

    int color;
    float radius;

    int floor = -1;
    float nextFloor;

    bool locked;

    bool splashed;

    float waterLevel;
    float waterFloatPhase;

    bool mustHaptic;

    public static void SetBlockModel(int i) {
        modelSelected = i;
        foreach(Block block in allBlocks) {
            block.GetComponent<MeshFilter>().sharedMesh = block.models[i];
        }
    }

    public static void SyncColorblind() {
        foreach(Block block in allBlocks) {
            // Locked blocks keep the colour set by SetLockedColor.
            if (!block.locked) {
                block.SyncColor();
            }
        }
    }

    protected override void Awake() {
        base.Awake();
        meshRenderer = GetComponent<MeshRenderer>();
        myCollider = GetComponent<Collider>();
        body = GetComponent<Rigidbody>();
        particles = GetComponentInChildren<ParticleSystem>();
        allBlocks.Add(this);
        OnDisabled();
        GetComponent<MeshFilter>().sharedMesh = models[modelSelected];
    }
    protected override void OnEnabled() {
        waterFloatPhase = Mathf.PI * 2f * Random.value;
        body.isKinematic = true;
        splashed = false;
    }
    protected override void OnDisabled() {
        meshRenderer.enabled = false;
        myCollider.enabled = false;
        body.isKinematic = true;
        // Cancels any pending delayed _Explode.
        CancelInvoke();
        floor = -1;
        enabled = false;
        transform.eulerAngles = Vector3.zero;
    }

    public void Place(int floor, Vector3 position, float radius, float height, int color) {

        this.floor = floor;
        transform.position = position;
        // The first floor-crossing threshold lies half a floor height below the block's centre.
        nextFloor = position.y - Tower.GetFloorHeight() * 0.5f;

        this.radius = radius;
        // radius is stored as given but doubled here to get the x/z scale. The particle y-scale
        // 5·d/h undoes the parent's non-uniform scale: parent (d, h, d) times child (5, 5d/h, 5)
        // gives a world scale of 5d on every axis.
        radius *= 2f;
        transform.localScale = new Vector3(radius, height, radius);
        particles.transform.localScale = new Vector3(5, 5 * radius / height, 5);

        meshRenderer.enabled = true;
        myCollider.enabled = true;

        this.color = color;
        SyncColor();
    }

    void SyncColor() {
        Color color = Tower.GetColor(this.color);
        meshRenderer.material.color = color;
        var settings = particles.main;
        settings.startColor = new ParticleSystem.MinMaxGradient(color);
    }

    public void Activate() {
        body.isKinematic = false;
        enabled = true;
        locked = false;
        SyncColor();
    }

    public void SetLockedColor(Color color) {
        // Only applies while the block is still kinematic, that is, before Activate.
        if (!body.isKinematic) return;
        locked = true;
        meshRenderer.material.color = color;
    }

    public bool IsLocked() {
        // Based on the kinematic state, not on the locked flag.
        return body.isKinematic;
    }

    public int GetColor() {
        return color;
    }

    void FixedUpdate() {
        if (floor >= 0) {
            // Each time the block drops below the threshold, the current floor is reported as
            // fallen and the threshold moves one floor height lower. Once below floor 0, floor
            // becomes -1 and the threshold is pushed out of reach.
            if (transform.position.y < nextFloor) {
                Tower.BlockFell(floor, color);
                --floor;
                if (floor == -1) {
                    nextFloor = -1000;
                } else {
                    nextFloor -= Tower.GetFloorHeight();
                }
            } else {
                float dx = transform.position.x;
                float dz = transform.position.z;
                // The tower axis is at x = z = 0. A block whose centre moves out past 0.5 + radius
                // counts as knocked off and is reported as exploded.
                float maxDistance = 0.5f + radius;
                if (dx * dx + dz * dz >= maxDistance * maxDistance) {
                    Tower.BlockExploded(floor, color);
                    floor = -1;
                }
            }
        } else if (!UAPage.noFloat) {
            // The water level eases toward a noisy sine wave, using a per-block random phase set
            // in OnEnabled.
            waterLevel = Mathf.Lerp(
                waterLevel,
                Random.value * 0.05f - 0.025f + 0.1f * Mathf.Sin(Time.time * 12f + waterFloatPhase), 
                Time.deltaTime
            );
            // Buoyancy grows linearly as the block sinks, falls with upward velocity (damping),
            // and is offset by an extra constant downward pull.
            float forceAmount = 1f - (transform.position.y + 0.3f + waterLevel) / 0.2f;
            if (transform.position.y < waterLevel - 0.3f && !splashed) {
                splashed = true;
                Splash.PlayAt(new Vector3(transform.position.x, waterLevel - 0.3f, transform.position.z), transform.localScale.y);
            }
            if (forceAmount > 0f) {
                Vector3 force = -Physics.gravity * body.mass * (forceAmount - body.velocity.y * 0.325f);
                force += new Vector3(0f, -0.5f * body.mass, 0f); // graviti
                body.AddForce(force);
            }
        } else {
            if (transform.position.y < -100) {
                Kill();
            }
        }
    }

    protected override int GetCacheCount() {
        return 1;
    }

    public bool Explode(float delay = 0f) {
        // Kinematic blocks, whether unactivated or locked, refuse to explode and return false.
        if (body.isKinematic) return false;
        if (delay == 0f) {
            _Explode();
        } else {
            // Only delayed explosions, such as chained ones, vibrate the device.
            mustHaptic = true;
            Invoke("_Explode", delay);
        }
        return true;
    }

    void _Explode() {
        Tower.BlockExploded(floor, color);
        particles.Play();
        GameCamera.Shake(0.007f, 40f, 0.02f);
        if (mustHaptic) {
            mustHaptic = false;
            Device.Vibrate(Parameters.VIBRATION_ON_BLOCK_EXPLODES);
        }
        LayerMask mask = ~LayerMask.NameToLayer("Block");
        // A capsule from the block's top to its bottom, in local y ±0.5, widened by the effect
        // radius, finds the neighbours.
        Collider[] colliders = Physics.OverlapCapsule(
            transform.TransformPoint(new Vector3(0f, .5f, 0f)),
            transform.TransformPoint(new Vector3(0f, -.5f, 0f)),
            radius + 0.01f + Parameters.EXPLODE_RADIUS_EFFECT,
            mask
        );
        foreach (Collider collider in colliders) {
            if (collider == myCollider) continue;
            Block block = collider.GetComponent<Block>();
            if (!block) continue;
            // Same-colour neighbours explode 0.05 s later, so the chain spreads step by step.
            // Neighbours of other colours get a unit impulse pointing away from this block.
            if (block.color == color) {
                block.Explode(0.05f);
            } else {
                block.body.AddForce((block.transform.position - transform.position).normalized, ForceMode.Impulse);
            }
        }
        Kill();
    }

}
