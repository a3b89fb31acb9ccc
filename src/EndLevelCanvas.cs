/*
 * Holds the end-of-level text labels and writes the best and current times into them as optional
 * minutes plus seconds. The new-best label is hidden at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndLevelCanvas : MonoBehaviour
{
    public Text returnToStart;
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

        // Whole minutes are stripped off by repeated subtraction. For example, 125.4 gives minutes
        // 2 and newTime 5.4. Under 60, no minutes prefix is shown.
        while (newTime >= 60)
        {
            newTime -= 60;
            minutes++;
        }

        // Rounds to three decimals: 5.4567 becomes 5457 / 1000 = 5.457.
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
