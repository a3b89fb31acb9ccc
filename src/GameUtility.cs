using UnityEngine;

public static class GameOverloads
{
    /// <summary>
    /// Remap the current float to a new range.
    /// </summary>
    /// <param name="value">The current value.</param>
    /// <param name="range1Min">The minimum value of the first range.</param>
    /// <param name="range1Max">The max value of the first range.</param>
    /// <param name="range2Min">The minimum value of the second range.</param>
    /// <param name="range2Max">The max value of the second range.</param>
    public static float Remap(this float value, float range1Min, float range1Max, float range2Min, float range2Max)
    {
        // For example, 1.5.Remap(3, 0, 60, 240) = (−1.5 / −3) × 180 + 60 = 150. The result is not
        // clamped, and equal range1 bounds divide by zero.
        return (value - range1Min) / (range1Max - range1Min) * (range2Max - range2Min) + range2Min;
    }
}

[UnitySingletonAttribute(UnitySingletonAttribute.Type.ExistsInScene, true)]
public class GameUtility : UnitySingleton<GameUtility>
{
    [Header("Managers")]
    public GameManager gameManager;
    [HideInInspector]
    public Player player;
    [HideInInspector]
    public Virus leftVirus;
    [HideInInspector]
    public Virus rightVirus;

    public EndLevelCanvas endLevelCanvas;
    public StartLevelCanvas startLevelCanvas;

    /// <summary>
    /// Squared to skip a square root, so compare it only against a squared threshold.
    /// </summary>
    public float virusSqrDist
    {
        get
        {
            return (leftVirus.transform.position - rightVirus.transform.position).sqrMagnitude;
        }
    }

    /// <summary>
    /// This is a squared distance: 0.02 means about 0.141 units.
    /// </summary>
    public float virusSqrDistThreshold = 0.02f;//distance for the viruses to be considered touching

    void Start()
    {
        // Hidden until endLevel shows them.
        endLevelCanvas.gameObject.SetActive(false);
        startLevelCanvas.gameObject.SetActive(false);
    }
}
