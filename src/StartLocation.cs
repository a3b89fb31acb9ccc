using UnityEngine;

/// <summary>
/// A start pad of a level. While its side's virus is inside the pad's trigger, the level's
/// inLeftStart or inRightStart is true.
/// </summary>
public class StartLocation : MonoBehaviour
{
    public GameLevel level;
    public bool left;

    private void OnTriggerEnter(Collider other)
    {
        setInStart(other, true);
    }

    private void OnTriggerExit(Collider other)
    {
        setInStart(other, false);
    }

    void setInStart(Collider other, bool inStart)
    {
        Virus mine = left ? GameUtility.Instance.leftVirus : GameUtility.Instance.rightVirus;
        if (other.GetComponent<Virus>() != mine)
        {
            return;
        }
        if (left)
        {
            level.inLeftStart = inStart;
        }
        else
        {
            level.inRightStart = inStart;
        }
    }
}
