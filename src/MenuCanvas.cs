using UnityEngine;

/// <summary>
/// A menu screen that is shown or hidden as a whole, with the buttons under it.
/// </summary>
public class MenuCanvas : MonoBehaviour
{
    public void SetCanvasActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
