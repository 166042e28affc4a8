/*
 * Pushes a unit inside the trigger along the unit's own right axis. The sign is set by whether the
 * wind's up leans toward that right axis, and the strength by power and by one minus the absolute
 * dot of the two up axes. A unit crosswise to the wind gets full force, and one aligned with it
 * gets none.
 */
using UnityEngine;

public class Wind : MonoBehaviour
{
    [SerializeField] private float power;

    private void OnTriggerStay2D(Collider2D otherCollider)
    {
        if (otherCollider.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            float directionMultiplier  = Mathf.Sign(Vector2.Dot(transform.up, otherCollider.transform.right));
            float perpendicularScore = 1 - Mathf.Abs(Vector2.Dot(transform.up, otherCollider.transform.up));
            
            Vector2 force = otherCollider.transform.right * perpendicularScore * power * directionMultiplier;

            otherCollider.attachedRigidbody.AddForce(force * Time.deltaTime, ForceMode2D.Force);
        }
    }
}
