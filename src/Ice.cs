/*
 * Pushes units along the ice while they stay in contact, but only when their speed is at most
 * addForceVelocityThreshold. The force runs along the ice's right axis, scaled by power, by
 * Time.deltaTime and by the signed alignment of the unit's up with that axis. Its sign normally
 * comes from the contact normal against the unit's up. When that dot is within
 * velocityDirectionThreshold of zero, the sign instead comes from the unit's current velocity
 * along the ice and its side orientation.
 */
using UnityEngine;

public class Ice : MonoBehaviour
{
    [SerializeField] private float velocityDirectionThreshold = 0.05f;

    [SerializeField] private float power;

    [SerializeField] private float addForceVelocityThreshold;

    private void OnCollisionStay2D(Collision2D collision)
    {
        // Unit force
        if (collision.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            float dotProductBetweenIceDownAndNormal = Vector2.Dot(-collision.GetContact(0).normal, collision.transform.up);
            // Mathf.Sign yields 1 for zero, so this is always +1 or -1.
            float directionMultiplier = Mathf.Sign(dotProductBetweenIceDownAndNormal);
            // Signed rather than absolute, so a unit tilted the other way along the ice reverses
            // the push, and one standing square to the ice gets none.
            float perpendicularScore = Vector2.Dot(transform.right, collision.transform.up);

            // Don't add force if already near ice velocity
            if (collision.rigidbody.velocity.magnitude > addForceVelocityThreshold)
                return;

            // Flip ice velocity direction if dotProductBetweenIceDownAndNormal is close to 0 (threshold)
            if (Mathf.Abs(dotProductBetweenIceDownAndNormal) < velocityDirectionThreshold)
            {
                directionMultiplier =  Mathf.Sign(Vector2.Dot(transform.right, collision.rigidbody.velocity)) * -1 * Mathf.Sign(Vector2.Dot(transform.up, collision.transform.right));
            }

            Vector2 force = transform.right * directionMultiplier * power * perpendicularScore;

            collision.rigidbody.AddForce(force * Time.deltaTime);
        }
    }
}
