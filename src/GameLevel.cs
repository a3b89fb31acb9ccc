/*
 * Runs one level's lifecycle. init activates the level and waits in a coroutine until both start
 * pads are held, then reveals the maze and hides both canvases. endLevel hides the level, places
 * both result canvases, times the run and may store a new best for that level in PlayerPrefs. The
 * in-start flags come from outside this class and are polled each frame. startTime is taken once
 * per run through alreadyStarted, which endLevel clears. Both viruses' health and shader progress
 * are reset on every init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameLevel : MonoBehaviour
{
    public GameObject maze;
    public bool levelStarted;
    /// <summary>
    /// The best time in seconds for the current level. 1000000 stands in when nothing is stored.
    /// </summary>
    public float highScore;
    public float startTime;
    /// <summary>
    /// Makes sure only the first moment both pads are held starts the clock. endLevel clears it.
    /// </summary>
    public bool alreadyStarted;
    public float finalTime;

    [Header("Start Location")]
    public GameObject startLocationParent;
    public MeshRenderer leftStartLocation;
    public MeshRenderer rightStartLocation;
    public Transform startCanvasLocation;
    public Transform endCanvasLocation;

    public Material leftStartLocationMaterial;
    public Material rightStartLocationMaterial;
    public Material inStartLocationMaterial;

    /// <summary>
    /// This class only resets these flags to false. doInit reads them on every pass to see whether
    /// both pads are occupied.
    /// </summary>
    public bool inLeftStart;
    public bool inRightStart;

    public void init()
    {
        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive GameObject.
        gameObject.SetActive(true);

        StartCoroutine(doInit());
    }

    IEnumerator doInit()
    {
        maze.SetActive(false);
        startLocationParent.SetActive(true);

        leftStartLocation.material = leftStartLocationMaterial;
        rightStartLocation.material = rightStartLocationMaterial;
        inLeftStart = false;
        inRightStart = false;
        
        levelStarted = false;
        // The key is "lev" + level index + "HS", so level 2 reads "lev2HS".
        highScore = PlayerPrefs.GetFloat("lev" + GameUtility.Instance.gameManager.currentLevel + "HS");
        // GetFloat returns 0 for a missing key, and no run time is below 0. Without this large
        // value, no best could ever be saved.
        if (highScore == 0)
        {
            highScore = 1000000;
        }

        GameUtility.Instance.leftVirus.currentHealth = GameUtility.Instance.leftVirus.maxHealth;
        // A _Progress of 1 shows full health. Health.cs writes the same shader property from its
        // own values.
        GameUtility.Instance.leftVirus.GetComponent<MeshRenderer>().material.SetFloat("_Progress", 1);

        GameUtility.Instance.rightVirus.currentHealth = GameUtility.Instance.rightVirus.maxHealth;
        GameUtility.Instance.rightVirus.GetComponent<MeshRenderer>().material.SetFloat("_Progress", 1);

        //wait until both start location gets stepped in
        bool waitForStart = true;
        while (waitForStart)
        {
            // Each pad shows inStartLocationMaterial while occupied and its own material
            // otherwise.
            leftStartLocation.material = (inLeftStart ? inStartLocationMaterial : leftStartLocationMaterial);
            rightStartLocation.material = (inRightStart ? inStartLocationMaterial : rightStartLocationMaterial);

            waitForStart = !(inLeftStart && inRightStart);
            // Once both pads are held, this waits up to 60 frames, rechecking after each one. If
            // either hand leaves, waitForStart turns true and the outer loop goes back to polling.
            while(!waitForStart)
            {
                for (int i = 0; i < 60 && !waitForStart; i++)
                {
                    yield return null;

                    waitForStart = !(inLeftStart && inRightStart);
                }

                // Both pads were held through the 60 frames, so the clock starts (once per run)
                // and the wait ends.
                if (!waitForStart)
                {
                    if (!alreadyStarted)
                    {
                        alreadyStarted = true;
                        startTime = Time.time;
                    }
                    break;
                }
            }
            // Yields one frame per outer pass, so the polling never blocks a frame.
            yield return null;
        }

        maze.SetActive(true);
        startLocationParent.SetActive(false);

        //update canvases
        GameUtility.Instance.startLevelCanvas.updateBestTime(highScore);
        GameUtility.Instance.startLevelCanvas.updateYourTime(0);
        GameUtility.Instance.endLevelCanvas.updateBestTime(highScore);
        GameUtility.Instance.endLevelCanvas.updateYourTime(0);

        GameUtility.Instance.startLevelCanvas.newBestTime.gameObject.SetActive(false);
        GameUtility.Instance.endLevelCanvas.newBestTime.gameObject.SetActive(false);

        GameUtility.Instance.endLevelCanvas.gameObject.SetActive(false);
        GameUtility.Instance.startLevelCanvas.gameObject.SetActive(false);
    }

    public void endLevel()
    {
        // Deactivating the level also stops any coroutine running on it, such as a doInit still
        // waiting on the pads.
        gameObject.SetActive(false);
        GameUtility.Instance.endLevelCanvas.gameObject.SetActive(true);
        GameUtility.Instance.startLevelCanvas.gameObject.SetActive(true);
        GameUtility.Instance.endLevelCanvas.transform.position = endCanvasLocation.position;
        GameUtility.Instance.endLevelCanvas.transform.rotation = endCanvasLocation.rotation;
        GameUtility.Instance.startLevelCanvas.transform.position = startCanvasLocation.position;
        GameUtility.Instance.startLevelCanvas.transform.rotation = startCanvasLocation.rotation;
        // Elapsed time since startTime. For example, starting at 12.0 and ending at 47.5 gives
        // 35.5 s.
        finalTime = Time.time - startTime;
        // Lets the next run take a fresh startTime.
        alreadyStarted = false;
        // Only a finished run (the viruses touched) can be a best; a level left by key is not
        // timed. Strictly less, so matching the best time does not count as a new best.
        if (GameUtility.Instance.gameManager.heardLevelEnd && finalTime < highScore)
        {
            PlayerPrefs.SetFloat("lev" + GameUtility.Instance.gameManager.currentLevel + "HS", finalTime);
            highScore = finalTime;
            GameUtility.Instance.startLevelCanvas.updateBestTime(highScore);
            GameUtility.Instance.endLevelCanvas.updateBestTime(highScore);
            GameUtility.Instance.startLevelCanvas.newBestTime.gameObject.SetActive(true);
            GameUtility.Instance.endLevelCanvas.newBestTime.gameObject.SetActive(true);
        }
        // The current time is shown whether or not it set a best.
        GameUtility.Instance.startLevelCanvas.updateYourTime(finalTime);
        GameUtility.Instance.endLevelCanvas.updateYourTime(finalTime);
    }
}
