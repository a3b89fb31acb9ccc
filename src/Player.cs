/*
 * On start, it restores the rig's saved position and yaw from PlayerPrefs. When both menu buttons
 * are held while no maze is showing, it moves and turns the rig so the tracked head lines up with
 * headStartPos, then saves the new placement.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public Transform headStartPos;
    public Transform head;
    public Transform handLeft;
    public Transform handRight;
    public Virus leftVirus;
    public Virus rightVirus;

    void Start()
    {
        // Missing keys read as 0, so with nothing saved the rig sits at the origin facing yaw 0.
        transform.position = new Vector3(PlayerPrefs.GetFloat("xPos"), PlayerPrefs.GetFloat("yPos"), PlayerPrefs.GetFloat("zPos"));

        transform.eulerAngles = new Vector3(0, PlayerPrefs.GetFloat("Rotation"), 0);
    }

    void Update()
    {
        // GetButton stays true while held, so the reset repeats every frame that both buttons stay
        // down.
        if (Input.GetButton("Left_Menu") && Input.GetButton("Right_Menu"))
        {
            if (!GameUtility.Instance.gameManager.handsCanChangeLevel)
                ResetPlayer();
        }
    }

    void ResetPlayer()
    {
        // Using the head-to-rig offset, turned as the rig turns below, places the head over
        // headStartPos in x and z after the move.
        Vector3 startPos = Quaternion.Euler(0, headStartPos.eulerAngles.y - head.eulerAngles.y, 0) * (transform.position - head.position);
        // This is the rig's yaw relative to the head. Adding it to the target yaw leaves the head
        // facing headStartPos's yaw.
        float startRotation = transform.eulerAngles.y - head.eulerAngles.y;

        // Height is forced to 0; only x and z follow the start point.
        transform.position = new Vector3(startPos.x + headStartPos.position.x, 0, startPos.z + headStartPos.position.z);

        transform.eulerAngles = new Vector3(0, headStartPos.eulerAngles.y + startRotation, 0);

        // Saved so that the next Start restores this placement.
        PlayerPrefs.SetFloat("Rotation", transform.eulerAngles.y);
        PlayerPrefs.SetFloat("xPos", transform.position.x);
        PlayerPrefs.SetFloat("yPos", transform.position.y);
        PlayerPrefs.SetFloat("zPos", transform.position.z);
    }
}
