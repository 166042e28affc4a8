/*
 * Player body that drives its child parts. At Start it gives every IUnitComponent child the same
 * UnitInfo and UnitData, and those parts report contacts back through Bounce. Input callbacks
 * store movement and aim values, and FixedUpdate turns them into rotation, either toward the
 * cursor or by turn speed. LevelManager events move the unit back to the start point or switch its
 * colliders off on completion. Bounce applies cooldowns, then gives either a side impulse along
 * the contact normal or a bumper impulse along up that grows with consecutive bumps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

public class Unit : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private UnitInfo unitInfo;
    private IUnitComponent[] unitComponents;
    public Rigidbody2D rb2d;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private SpriteRenderer[] bumperRenderers;
    [SerializeField] private SpriteRenderer sideRenderer;

    [Header("Private")]
    private UnitData unitData = new UnitData();
    private float horizontalInput;
    private Vector2 mouseScreenPosition;
    private GameObject lastBouncedCollider;
    private List<Collider2D> colliders = new List<Collider2D>();
    
    private void Start()
    {
        // GetComponentsInChildren also includes components on this object itself.
        unitComponents = gameObject.GetComponentsInChildren<IUnitComponent>();
        colliders = gameObject.GetComponentsInChildren<Collider2D>().ToList();

        // Set before Setup so that components can reach rb2d and Bounce through the shared data.
        unitData.ownerUnit = this;

        foreach (var unitComponent in unitComponents)
        {
            unitComponent.Setup(unitInfo, unitData);
        }
    }

    private void OnEnable()
    {
        ColorUnit();

        LevelManager.instance.OnPauseEvent += OnPause;
        LevelManager.instance.OnRestartEvent += OnReset;
        LevelManager.instance.OnCompleteEvent += OnComplete;
    }

    public void ColorUnit()
    {
        // The hue setting is divided by 360 to fit the 0–1 hue range HSVToRGB expects; both
        // bumpers get the same color, and the side uses lower saturation and value.
        Color newColor = Color.HSVToRGB(SingletonDDOL<GameManager>.instance.settings.bumperHue / 360, 0.28f, 0.99f);
        newColor.a = 1;
        bumperRenderers[0].color = newColor;

        Color newColor2 = Color.HSVToRGB(SingletonDDOL<GameManager>.instance.settings.bumperHue / 360, 0.28f, 0.99f);
        newColor2.a = 1;
        bumperRenderers[1].color = newColor2;

        Color newColor3 = Color.HSVToRGB(SingletonDDOL<GameManager>.instance.settings.sideHue / 360, 0.21f, 0.86f);
        newColor3.a = 1;
        sideRenderer.color = newColor3;
    }

    public void OnMoveInput(InputAction.CallbackContext context)
    {
        horizontalInput = context.ReadValue<float>();
    }

    public void OnAimInput(InputAction.CallbackContext context)
    {
        mouseScreenPosition = context.ReadValue<Vector2>();
    }

    private void FixedUpdate()
    {
        // Hard return if we're paused
        if (LevelManager.instance.isPaused)
            return;

        // Cursor method
        if (SingletonDDOL<GameManager>.instance.settings.useCursorRotation)
        {
            // The cast to Vector2 drops z, so only the on-screen x and y of the aim point matter.
            Vector2 mouseWorldPosition = mainCamera.ScreenToWorldPoint(mouseScreenPosition);
            Vector2 lookDirection = mouseWorldPosition - (Vector2)transform.position;
            // Setting up rotates the body so its bumper axis points at the cursor.
            transform.up = lookDirection;
        }
        else
        {
            // Button method
            transform.Rotate(transform.forward, -horizontalInput * SingletonDDOL<GameManager>.instance.settings.rotateSpeed);
        }
    }

    public void OnReset(bool isInitReset)
    {
        colliders.ForEach(collider => collider.enabled = false);

        // Restarts the bump streak so the next bumper hit is multiplied by 2.
        unitData.bumpCount = 1;

        // Reset position and velocity
        rb2d.velocity = Vector2.zero;
        transform.position = LevelManager.instance.playerStart.position;
        transform.rotation = LevelManager.instance.playerStart.rotation;
        rb2d.bodyType = RigidbodyType2D.Kinematic;
        rb2d.bodyType = RigidbodyType2D.Dynamic;

        colliders.ForEach(collider => collider.enabled = true);
    }

    public void OnPause(bool isPaused)
    {

    }

    /// <summary>
    /// With colliders off, no further bounces, ice or zone triggers occur after completion.
    /// </summary>
    public void OnComplete()
    {
        colliders.ForEach(collider => collider.enabled = false);
    }

    public void SetRigidbodyValues(float gravityScale, float linearDrag)
    {
        rb2d.gravityScale = gravityScale;
        rb2d.drag = linearDrag;
    }

    public bool IsOffIce(float timeAtLastIce)
    {
        // Example: threshold 1, last ice at 10.0 and now 10.5 gives 0.5, not over 1, so the unit
        // still counts as on ice.
        return Time.time - timeAtLastIce > unitInfo.iceTimeThreshold;
    }

    public void OnPauseInput(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
        {
            LevelManager.instance.OnPauseInput();
        }
    }

    public void OnRestartInput(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Performed)
        {
            LevelManager.instance.OnRestartInput();
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // Ice time since we can't simply rely on collider
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ice"))
        {
            // Refreshed on every ice contact step; IsOnIce compares against this timestamp.
            unitData.timeAtLastIce = Time.time;
        }
    }

    public void Bounce(Collision2D collision)
    {
        // Cooldowns
        if (collision.gameObject == lastBouncedCollider && Time.time - unitData.timeAtLastBump < unitInfo.sameColliderBumpCooldown)
            return;
        if (Time.time - unitData.timeAtLastBump < unitInfo.bumpCooldown)
            return;

        // Bumping
        float bumpPerpendicularDot = Mathf.Abs(Vector2.Dot(transform.up, collision.contacts[0].normal));
        // Edge bump
        if (bumpPerpendicularDot <= .25)
        {
            if (!LevelManager.instance.levelCreationMode)
                SingletonDDOL<AudioManager>.instance.PlaySound(unitInfo.sideAudioClip, UnityEngine.Random.Range(.7f, .75f), UnityEngine.Random.Range(.9f, 1.1f));

            // A side hit breaks the streak, and it returns before lastBouncedCollider is updated.
            unitData.bumpCount = 1;

            // Force up
            unitData.ownerUnit.rb2d.AddForce(
                collision.contacts[0].normal * unitInfo.sidePower,
                ForceMode2D.Impulse);

            // Timer
            unitData.timeAtLastBump = Time.time;
            return;
        }

        if (!LevelManager.instance.levelCreationMode)
            SingletonDDOL<AudioManager>.instance.PlaySound(unitInfo.bumpAudioClip, UnityEngine.Random.Range(.17f, .23f), UnityEngine.Random.Range(.9f, 1.1f));

        // Bumps
        unitData.bumpCount++;
        // With defaults, the count goes 1 to 2, then to 3, and stays capped at 3.
        unitData.bumpCount = Mathf.Clamp(unitData.bumpCount, 0, unitInfo.maxBumpsMultiplier);

        // Directional bounce multiplier
        float bounceMultiplier = Mathf.Sign(Vector2.Dot(transform.up, collision.contacts[0].normal));

        // Clamped so each bump gives between 1.5 and 2 times bumpPower per streak step. Example:
        // bumpPower 1, dot 0.8, count 2 gives (1 + 0.8) × 2 = 3.6 impulse.
        bumpPerpendicularDot = Mathf.Clamp(bumpPerpendicularDot, 0.5f, 1);

        // Force up
        unitData.ownerUnit.rb2d.AddForce(
            bounceMultiplier * transform.up * (unitInfo.bumpPower + unitInfo.bumpPower * bumpPerpendicularDot) * unitData.bumpCount,
            ForceMode2D.Impulse);
            

        lastBouncedCollider = collision.gameObject;


        // Timer
        unitData.timeAtLastBump = Time.time;
    }
}


/// <summary>
/// Per-unit mutable state; one instance is shared by the Unit and all its components.
/// </summary>
public class UnitData
{
    public Unit ownerUnit;
    public float timeAtLastBump;
    public float timeAtLastSide;
    private bool isOnIce;
    public float timeAtLastIce;
    private bool isInWater;
    public bool IsOnIce
    {
        get
        {
            // Overwrites any earlier set with a value derived from time, so the setter has no
            // lasting effect.
            isOnIce = !ownerUnit.IsOffIce(timeAtLastIce);
            return isOnIce;
        }
        set { isOnIce = value; }
    }
    public bool IsInWater
    {
        get { return isInWater; }
        set
        {
            // Entering water removes gravity and raises drag to 0.5; leaving restores gravity 1
            // and drag 0.1.
            if (value)
                ownerUnit.SetRigidbodyValues(0, .5f);
            else
                ownerUnit.SetRigidbodyValues(1, .1f);
            
            isInWater = value;
        }
    }
    public float bumpCount = 1;
    /// <summary>
    /// Two slots that each Jet fills by its own index during Setup.
    /// </summary>
    public Jet[] jets = new Jet[2];
}

/// <summary>
/// Tuning asset shared by a unit and its parts.
/// </summary>
[CreateAssetMenu(menuName = "Unit Info")]
public class UnitInfo : ScriptableObject
{
    public AudioClip bumpAudioClip;
    public AudioClip sideAudioClip;

    [Header("Bumper Settings")]
    public float bumpPower = 1;
    public float bumpCooldown = .05f;
    public float sameColliderBumpCooldown = .1f;
    /// <summary>
    /// Upper bound on bumpCount, which multiplies the bumper impulse.
    /// </summary>
    public float maxBumpsMultiplier = 3;

    [Header("Side Settings")]
    public float sidePower = 1;

    [Header("Jet Settings")]
    public float jetPower = .75f;

    [Header("Ice Settings")]
    public float iceTimeThreshold = 1;
}

public interface IUnitComponent
{
    /// <summary>
    /// Called once per component from Unit.Start, after ownerUnit is set.
    /// </summary>
    void Setup(UnitInfo unitInfo, UnitData unitData);
}
