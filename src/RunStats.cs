/*
 * A plain record of one run's timing, pause count and completion.
 */
using UnityEngine;

public class RunStats
{
    public float startTime;
    public float endTime;
    public int pauseCount;
    public bool isComplete;
}
