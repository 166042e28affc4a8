using UnityEngine;

/// <summary>
/// Letterboxes the screen using the camera viewport, by default to a 16x9 aspect ratio.
/// </summary>
public class LettterBoxCamera : MonoBehaviour
{
    public Vector2 targetAspectRatio = new(16, 9);

    /// <summary>
    /// Runs once at Start, so a later window resize does not update the viewport.
    /// </summary>
    private void Start()
    {
        float targetAspect = targetAspectRatio.x / targetAspectRatio.y;
        // determine the game window's current aspect ratio
        float windowAspect = (float) Screen.width / Screen.height;
        // current viewport height should be scaled by this amount
        float scaleHeight = windowAspect / targetAspect;

        // obtain camera component so we can modify its viewport
        Camera thisCamera = GetComponent<Camera>();

        // if scaled height is less than current height, add letterbox
        if (scaleHeight < 1.0f)
        {
            Rect rect = thisCamera.rect;

            rect.width = 1.0f;
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1.0f - scaleHeight) / 2.0f;

            thisCamera.rect = rect;
        }
        else // add pillarbox (vertical)
        {
            // For example, 21:9 gives scaleHeight of about 1.31, so the width is 0.76, centred
            // with 0.12 margins.
            float scaleWidth = 1.0f / scaleHeight;

            Rect rect = thisCamera.rect;

            rect.width = scaleWidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scaleWidth) / 2.0f;
            rect.y = 0;

            thisCamera.rect = rect;
        }
    }
}
