using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen run timer, shown only while the timer setting is on.
/// </summary>
public class ScreenCanvas : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Text timerText;

    private void Update()
    {
        RunStats runStats = SingletonDDOL<GameManager>.instance.runStats;

        timerText.gameObject.SetActive(SingletonDDOL<GameManager>.instance.settings.showTimer);

        // A complete run shows its final time instead of the running one.
        float time = runStats.isComplete ? runStats.endTime : Time.time;
        timerText.text = (time - runStats.startTime).ToString("0.00");
    }
}
