/*
 * Plays a beat sound at a rate recomputed each frame from the lower of the two virus healths. The
 * same rate goes to every shader through the global _Frequency. Beats stop when HostDeath clears
 * alive, which also plays the death sound.
 */
using UnityEngine;

public class Heartbeat : MonoBehaviour
{
    public GameObject beatAudioPrefab;
    public AudioSource death;
    public bool alive;
    public GameUtility gs;

    [Range(30, 200)]
    public float heartRate = 80f;

    int nextBeat;
    float beatTime;
    float lastBeat;

    // Start is called before the first frame update
    void Start()
    {
        // beatTime starts at 0, so the first Update with alive set plays a beat at once.
        SlowHeart();

        if (gs == null)
        {
            gs = FindObjectOfType<GameUtility>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (alive == true)
        {
            if (Time.time > beatTime)
            {
                PlayBeat();
            }
        }

        float t = (Time.time - lastBeat) / (beatTime - lastBeat);

        float minHealth = GameUtility.Instance.leftVirus.currentHealth;
        minHealth = Mathf.Min(minHealth, GameUtility.Instance.rightVirus.currentHealth);

        // Maps health 3 down to 0 onto 60 up to 240 bpm: 3 gives 60, 1.5 gives 150, 0 gives 240.
        // Remap does not clamp, so health above 3 gives a rate under 60.
        heartRate = minHealth.Remap(3f, 0f, 60f, 240f);

        Shader.SetGlobalFloat("_Frequency", heartRate);
    }

    public void FastHeart()
    {
        heartRate = 160;
        Shader.SetGlobalFloat("_Frequency", heartRate);
    }

    public void SlowHeart()
    {
        heartRate = 80;
        Shader.SetGlobalFloat("_Frequency", heartRate);
    }

    void PlayBeat()
    {
        // Each beat spawns the prefab as a child, and that prefab plays the sound.
        Instantiate(beatAudioPrefab, transform);
        // The next beat comes 60 / heartRate seconds later, so 120 bpm gives 0.5 s. The rate at
        // this beat sets the gap.
        beatTime = Time.time + 60f / heartRate;
        lastBeat = Time.time;
    }

    public void HostDeath()
    {
        Debug.Log("Host Death!!!");
        alive = false;
        death.Play();
    }
}
