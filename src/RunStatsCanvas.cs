using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown while the run is complete, so a restart hides it again. Its buttons go to the next level,
/// restart, or quit to the menu.
/// </summary>
public class RunStatsCanvas : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameObject runStatsPanel;
    [SerializeField] private Text timeText, pauseCountText;

    private void Update()
    {
        RunStats runStats = SingletonDDOL<GameManager>.instance.runStats;

        runStatsPanel.SetActive(runStats.isComplete);
        timeText.text = (runStats.endTime - runStats.startTime).ToString("0.00");
        pauseCountText.text = runStats.pauseCount.ToString();
    }
}
