/*
 * Formats times as optional minutes plus seconds into the start canvas's best-time and
 * current-time labels. The new-best label starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartLevelCanvas : MonoBehaviour
{
    public Text yourTime;
    public Text bestTime;
    public Text newBestTime;

    // Start is called before the first frame update
    void Start()
    {
        newBestTime.gameObject.SetActive(false);
    }

    public void updateBestTime(float newTime)
    {
        float minutes = 0;
        float seconds = 0;

        // For example, 61.2 leaves minutes 1 and newTime about 1.2, shown as "1m 1.2s".
        while (newTime >= 60)
        {
            newTime -= 60;
            minutes++;
        }

        // Keeps milliseconds by multiplying by 1000, rounding to an integer and dividing back.
        seconds = Mathf.RoundToInt(newTime * 1000) / 1000f;

        bestTime.text = "Best Time: " + (minutes > 0 ? minutes + "m " : string.Empty) + seconds + "s";
    }

    public void updateYourTime(float newTime)
    {
        float minutes = 0;
        float seconds = 0;

        while (newTime >= 60)
        {
            newTime -= 60;
            minutes++;
        }

        seconds = Mathf.RoundToInt(newTime * 1000) / 1000f;

        yourTime.text = "Your Time: " + (minutes > 0 ? minutes + "m " : string.Empty) + seconds + "s";
    }
}
