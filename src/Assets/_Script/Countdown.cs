/*
 * Counts startTime (60 s by default) down by each frame's deltaTime while the static pause flag is
 * clear; at zero it clamps, sets pause so later frames stop, and calls the MatchController's
 * NotCompleted.
 */
using UnityEngine;

public class Countdown : MonoBehaviour
{
    public static bool pause;

    [SerializeField] private float startTime = 60f;
    private float currentTime;

    private void Start()
    {
        pause = false;
        currentTime = startTime;
    }

    private void Update()
    {
        if (pause)
        {
            return;
        }
        currentTime -= Time.deltaTime;
        if (currentTime <= 0)
        {
            currentTime = 0;
            pause = true;
            FindObjectOfType<MatchController>().NotCompleted();
        }
    }

    /// <summary>
    /// Truncates: 57.75 seconds left gives 57.
    /// </summary>
    public int GetCurrentTime()
    {
        return (int)currentTime;
    }
}
