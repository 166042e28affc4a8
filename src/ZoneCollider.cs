/*
 * Camera zones for units. Each frame a unit enters or stays in the trigger, the zone sends
 * CameraMovement a target location, a size and whether it is the end zone. An end zone also asks
 * LevelManager to complete the level, but only on entry. With useZoneLocationForCamera set, Awake
 * replaces the serialized location with the zone's own position.
 */
using UnityEngine;
using UnityEngine.Audio;

public class ZoneCollider : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private bool isEndZone = false;
    [SerializeField] private bool useZoneLocationForCamera = false;
    [SerializeField] private Vector3 cameraMoveLocation;

    [Header("References")]
    [SerializeField] private CameraMovement cameraMovement;
    [SerializeField] private float cameraSize = 5;

    private void Awake()
    {
        if (useZoneLocationForCamera)
        {
            cameraMoveLocation = transform.position;
            // z is fixed at -10, so only x and y come from the zone.
            cameraMoveLocation.z = -10;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            cameraMovement.SetCameraLocation(isEndZone, cameraMoveLocation, cameraSize);

            // Only on entering, so the level completes once.
            if (isEndZone)
                LevelManager.instance.InvokeComplete();
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Unit"))
        {
            // Repeated while the unit stays, so the camera target is reasserted every physics step
            // inside the zone.
            cameraMovement.SetCameraLocation(isEndZone, cameraMoveLocation, cameraSize);
        }
    }
}
