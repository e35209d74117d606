using System.Collections;
using UnityEngine;

// Shows the player a possible match once the board has been idle for a while.
public class HintManager : MonoBehaviour
{
    public static HintManager instance;

    public float hintDelay = 5f;

    float hintTime;
    bool waiting = false;

    private void Awake()
    {
        instance = this;
    }

    // a level's board starts the idle time too
    private void OnEnable()
    {
        waiting = false;
        StartCoroutine(HintHandler());
    }

    // each turn's end restarts the idle time; one handler waits it out and shows the hint (none once the level is won or lost)
    public IEnumerator HintHandler()
    {
        hintTime = Time.time + hintDelay;
        if (waiting)
        {
            yield break;
        }

        waiting = true;
        while (Time.time < hintTime || BoardManager.instance.IsShifting || LevelManager.instance.levelOutcomeHandled)
        {
            yield return null;
        }
        waiting = false;

        yield return StartCoroutine(BoardManager.instance.PotentialMatches());
    }
}
