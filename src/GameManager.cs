/*
 * Owns level selection. At start it picks one VR rig, shares that rig's viruses through
 * GameUtility, hooks both viruses' hit events to levelEnded and starts level 0. Levels change by
 * arrow keys (wrapping around), by keys 1 to 5, or when the viruses come within the touch
 * threshold while a maze is showing. Each change runs through a single coroutine that ends the
 * current level, waits one second, inits the next level and raises OnGameLevelChanged.
 * heardLevelEnd marks a finished run from the touch until the next init, so one touch ends one
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    public int currentLevel;
    public List<GameLevel> levelGOs = new List<GameLevel>();
    public bool usingOculusSDK;
    public Player player_SteamVR;
    public Player player_Rift;
    /// <summary>
    /// Set on a finished run and cleared once doChangeLevel has started the next level.
    /// GameLevel.endLevel reads it to decide whether the time may count as a best.
    /// </summary>
    public bool heardLevelEnd;

    /// <summary>
    /// True only while the current level's maze is active, which happens after both start pads were
    /// held. Player uses it to block resets mid-level.
    /// </summary>
    public bool handsCanChangeLevel
    {
        get
        {
            return levelGOs[currentLevel].maze.activeInHierarchy;
        }
    }

    public delegate void GameLevelChanged(int levelNumber);
    public event GameLevelChanged OnGameLevelChanged;

    private void Start()
    {
        if (usingOculusSDK)
        {
            GameUtility.Instance.player = player_Rift;
            player_Rift.gameObject.SetActive(true);
            player_SteamVR.gameObject.SetActive(false);
        }
        else
        {
            GameUtility.Instance.player = player_SteamVR;
            player_Rift.gameObject.SetActive(false);
            player_SteamVR.gameObject.SetActive(true);
        }

        // The chosen rig's viruses become the shared references that GameLevel, Heartbeat and
        // AnimateFinish read.
        GameUtility.Instance.leftVirus = GameUtility.Instance.player.leftVirus;
        GameUtility.Instance.rightVirus = GameUtility.Instance.player.rightVirus;
        // Both viruses report hits, so one contact can call levelEnded twice. Its heardLevelEnd
        // guard keeps this to a single finish.
        GameUtility.Instance.leftVirus.OnHitOtherVirus += levelEnded;
        GameUtility.Instance.rightVirus.OnHitOtherVirus += levelEnded;
        // This ends level 0 and inits it after one second. initTurnOffOtherLevels runs right away,
        // before that init.
        changeGameLevel(0);

        initTurnOffOtherLevels();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            // Wraps from the last index back to 0.
            changeGameLevel(currentLevel == levelGOs.Count - 1 ? 0 : currentLevel + 1);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            // Wraps from 0 to the last index.
            changeGameLevel(currentLevel == 0 ? levelGOs.Count - 1 : currentLevel - 1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            changeGameLevel(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            changeGameLevel(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            changeGameLevel(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            changeGameLevel(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            changeGameLevel(4);
        }

        // This runs every frame alongside the hit events. The squared distance skips a square
        // root: the default threshold of 0.02 means a distance of about 0.141.
        if (handsCanChangeLevel && GameUtility.Instance.virusSqrDist <= GameUtility.Instance.virusSqrDistThreshold)
        {
            levelEnded();
        }
    }

    /// <summary>
    /// Plays a 3.5 s finish. Both viruses stop following and lose their colliders, then within 0.2
    /// s grow to double size and slide to their midpoint. After that the left one is hidden. At the
    /// end, scale, visibility, following and colliders are restored, but not position.
    /// </summary>
    IEnumerator AnimateFinish()
    {
        Transform LV = GameUtility.Instance.leftVirus.transform;
        Transform RV = GameUtility.Instance.rightVirus.transform;
        Vector3 lPoint = LV.position;
        Vector3 rPoint = RV.position;
        Vector3 cPoint = (lPoint + rPoint) / 2f;
        Quaternion lRot = LV.rotation;
        Quaternion rRot = RV.rotation;
        Vector3 leftStartSize = LV.localScale;
        Vector3 rightStartSize = RV.localScale;
        float totalTime = 3.5f;
        float moveTime = 0.2f;
        float maxScale = 2f;

        GameUtility.Instance.leftVirus.following = false;
        GameUtility.Instance.rightVirus.following = false;
        foreach (Collider c in LV.GetComponents<Collider>())
        {
            c.enabled = false;
        }
        foreach (Collider c in RV.GetComponents<Collider>())
        {
            c.enabled = false;
        }

        // i grows by frame time, and i / moveTime passes 1 after 0.2 s. Lerp clamps there, so the
        // rest of the 3.5 s holds the merged pose. For example, at i = 0.1 each virus is halfway
        // to the midpoint at 1.5 times its size.
        for (float i = 0; i < totalTime; i += Time.deltaTime)
        {
            // Rotations are pinned to their starting values every frame.
            LV.transform.rotation = lRot;
            RV.transform.rotation = rRot;
            LV.transform.localScale = Vector3.Lerp(leftStartSize, leftStartSize * maxScale, i / moveTime);
            RV.transform.localScale = Vector3.Lerp(rightStartSize, rightStartSize * maxScale, i / moveTime);
            LV.transform.position = Vector3.Lerp(lPoint, cPoint, i / moveTime);
            RV.transform.position = Vector3.Lerp(rPoint, cPoint, i / moveTime);
            if (i > moveTime)
            {
                LV.GetComponent<MeshRenderer>().enabled = false;
            }
            yield return new WaitForEndOfFrame();
        }
        LV.GetComponent<MeshRenderer>().enabled = true;
        LV.transform.localScale = leftStartSize;
        RV.transform.localScale = rightStartSize;
        GameUtility.Instance.leftVirus.following = true;
        GameUtility.Instance.rightVirus.following = true;
        foreach (Collider c in LV.GetComponents<Collider>())
        {
            c.enabled = true;
        }
        foreach (Collider c in RV.GetComponents<Collider>())
        {
            c.enabled = true;
        }
        yield return null;
    }

    public void levelEnded()
    {
        // Ignored while a finish is already being handled, and while the maze is hidden during the
        // start-pad wait.
        if(!heardLevelEnd)
            if (handsCanChangeLevel)
            {
                Debug.Log("level ended");
                heardLevelEnd = true;
                // The animation runs on this manager rather than on the level, so deactivating the
                // level does not cut it short.
                StartCoroutine(AnimateFinish());
                changeGameLevel(currentLevel == levelGOs.Count - 1 ? 0 : currentLevel + 1);
            }
    }

    /// <summary>
    /// The handle of the pending level change, kept so a newer request can stop it.
    /// </summary>
    Coroutine levelChange;

    public void changeGameLevel(int levelNumber)
    {
        // A change still in its one-second pause gives way to the new one, so one level inits.
        if (levelChange != null)
            StopCoroutine(levelChange);
        levelChange = StartCoroutine(doChangeLevel(levelNumber));
    }

    IEnumerator doChangeLevel(int levelNumber)
    {
        // Ends the level that is current now; currentLevel changes only after the pause. For
        // example, going from 1 to 2, level 1 ends, one second passes, then level 2 inits.
        levelGOs[currentLevel].endLevel();
        float tmpStartTime = Time.time;
        while (Time.time - tmpStartTime < 1)
        {
            yield return null;
        }
        Debug.Log("Starting Level_" + levelNumber);
        currentLevel = levelNumber;
        levelGOs[currentLevel].init();
        if (OnGameLevelChanged != null)
        {
            OnGameLevelChanged(levelNumber);
        }
        // Cleared only after the new level's init has begun, which lets levelEnded respond again.
        heardLevelEnd = false;
    }

    /// <summary>
    /// Calls endLevel on every level except the current one. That hides those levels and also shows
    /// and repositions both canvases.
    /// </summary>
    public void initTurnOffOtherLevels()
    {
        for (int i = 0; i < levelGOs.Count; i++)
        {
            if (i != currentLevel)
            {
                levelGOs[i].endLevel();
            }
        }
    }
}
