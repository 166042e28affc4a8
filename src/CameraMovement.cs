using UnityEngine;

/// <summary>
/// Moves the camera toward the place and size the last zone asked for, or after the unit at the
/// FOV size while the follow camera is on, at the camera speed setting.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform unit;

    [Header("Private")]
    private Camera thisCamera;
    private Vector3 targetLocation;
    private float targetSize;

    private void Awake()
    {
        thisCamera = GetComponent<Camera>();
        targetLocation = transform.position;
        targetSize = thisCamera.orthographicSize;
    }

    public void SetCameraLocation(bool isEndZone, Vector3 location, float cameraSize)
    {
        targetLocation = location;
        targetSize = cameraSize;
    }

    private void LateUpdate()
    {
        Settings settings = SingletonDDOL<GameManager>.instance.settings;
        Vector3 location = targetLocation;
        float size = targetSize;

        if (settings.followCamera)
        {
            location = new Vector3(unit.position.x, unit.position.y, -10);
            size = settings.fov;
        }

        transform.position = Vector3.MoveTowards(transform.position, location, settings.cameraSpeed * Time.deltaTime);
        thisCamera.orthographicSize = Mathf.MoveTowards(thisCamera.orthographicSize, size, settings.cameraSpeed * Time.deltaTime);
    }
}
