using UnityEngine;

public class BeatSoundPrefab : MonoBehaviour
{
    public AudioSource delayedAudio;
    public float delay;

    // Start is called before the first frame update
    void Start()
    {
        // The delay is in seconds, counted from this object's first frame.
        delayedAudio.PlayDelayed(delay);
    }
}
