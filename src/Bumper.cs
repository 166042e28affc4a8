/*
 * Turns a unit's bumper contacts into bounces through the owning Unit, which it reaches via the
 * shared UnitData, so Setup must run first. Ground bounces on both entering and staying. Ice
 * bounces only on entering, only when the unit isn't already counted as on ice, and only when a
 * weighted mix of facing alignment and velocity alignment passes bounceOffIceThreshold.
 */
using UnityEngine;

public class Bumper : MonoBehaviour, IUnitComponent
{
    private UnitInfo unitInfo;
    private UnitData unitData;
    /// <summary>
    /// Weight of facing alignment in the ice score; velocity alignment gets the remaining 0.3.
    /// </summary>
    private float perpendicularToVelocityRatio = 0.7f;
    private float bounceOffIceThreshold = 0.6f;

    public void Setup(UnitInfo unitInfo, UnitData unitData)
    {
        this.unitInfo = unitInfo;
        this.unitData = unitData;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            unitData.ownerUnit.Bounce(collision);
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("Ice"))
        {
            // IsOnIce is recomputed from the time since the last ice contact, so ice touched again
            // within iceTimeThreshold never bounces the unit.
            if (unitData.IsOnIce)
                return;

            float perpendicularScore = Mathf.Abs(Vector2.Dot(transform.up, collision.contacts[0].normal));
            float velocityScore = Mathf.Abs(Vector2.Dot(unitData.ownerUnit.rb2d.velocity.normalized, collision.contacts[0].normal));

            // Example: perpendicular 0.5 and velocity 1 give 0.35 + 0.3 = 0.65 > 0.6, so it
            // bounces; with velocity 0.5 it is 0.5, so it doesn't.
            if (perpendicularScore * perpendicularToVelocityRatio + velocityScore * (1 - perpendicularToVelocityRatio) > bounceOffIceThreshold)
                unitData.ownerUnit.Bounce(collision);
        }
    }
    
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            unitData.ownerUnit.Bounce(collision);
        }
    }
}
