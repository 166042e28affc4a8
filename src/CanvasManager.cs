/*
 * Shows either the pause canvas or the settings canvas. The choice follows the level's pause event
 * and the open and close calls, and each method leaves at most one of the two active.
 */
using UnityEngine;

public class CanvasManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] PauseCanvas pauseCanvas;
    [SerializeField] SettingsCanvas settingsCanvas;
    [SerializeField] ScreenCanvas screenCanvas;
    [SerializeField] RunStatsCanvas runStatsCanvas;

    private void OnEnable()
    {
        // LevelManager.OnDisable sets OnPauseEvent to null, and that drops this handler along with
        // every other one.
        Singleton<LevelManager>.instance.OnPauseEvent += OnPause;
    }

    public void OnPause(bool isPaused)
    {
        // Unpausing hides settings as well, so resuming from inside the settings screen leaves
        // neither menu open.
        if (isPaused)
        {
            pauseCanvas.SetCanvasActive(true);
            settingsCanvas.SetCanvasActive(false);
        }
        else
        {
            pauseCanvas.SetCanvasActive(false);
            settingsCanvas.SetCanvasActive(false);
        }
    }

    public void OpenSettingsCanvas()
    {
        pauseCanvas.SetCanvasActive(false);
        settingsCanvas.SetCanvasActive(true);
    }
    public void CloseSettingsCanvas()
    {
        pauseCanvas.SetCanvasActive(true);
        settingsCanvas.SetCanvasActive(false);
    }
}
