using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns antibodies around its own position at a fixed interval while isActive is true.
/// </summary>
public class AntibodySpawner : MonoBehaviour
{
    public Antibody antibodyPrefab;
    public Virus targetHand;
    public bool isActive;
    public float spawnTimer = 0.5f;
    public float spawnRadius = 5f;
    public float maxVelocity = 5f;

    public List<Antibody> antibodies = new List<Antibody>();

    // Start is called before the first frame update
    void Start()
    {
        // This replaces any inspector value. GameUtility.Instance.player must already be assigned
        // when this Start runs.
        targetHand = GameUtility.Instance.player.leftVirus;
        startSpawning();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void startSpawning()
    {
        isActive = true;
        // Each call starts another coroutine. Two running coroutines each spawn once per interval.
        StartCoroutine(SpawnAroundSphereRandom());
    }

    public void stopSpawning()
    {
        // A coroutine stopped mid-wait still spawns one last antibody before its loop exits.
        isActive = false;
    }

    public void destroyAllAntibodies()
    {
        // Entries are destroyed here and only removed afterwards by Clear.
        for (int i = antibodies.Count - 1; i >= 0; i--)
        {
            //destroy and remove from list
            Destroy(antibodies[i].gameObject);
        }
        antibodies.Clear();
    }

    public void destroyAntibody(Antibody antibody)
    {
        antibodies.Remove(antibody);
        Destroy(antibody.gameObject);
    }

    IEnumerator SpawnAroundSphereRandom()
    {
        while (isActive)
        {
            //wait for our timer to elapse
            float startTime = Time.time;
            // Polls each frame instead of using WaitForSeconds, so stopSpawning cuts the wait
            // short.
            while (isActive && Time.time - startTime < spawnTimer) { yield return null; }
            //spawn
            Antibody newAntibody = Instantiate<Antibody>(antibodyPrefab);
            // The spawn point lies on the sphere surface. With radius 5 it is exactly 5 units
            // away.
            newAntibody.transform.position = transform.position + Random.onUnitSphere * spawnRadius;
            //generate a random speed
            float speed = Random.value * maxVelocity;
            //add velocity to spawned object
            newAntibody.speed = speed;
            newAntibody.targetHand = targetHand;
            // The random speed above is used only by the antibody's own homing. This initial drift
            // is 1 unit per second.
            Rigidbody rb = newAntibody.GetComponent<Rigidbody>();
            //spray in random directions
            rb.velocity = Random.onUnitSphere;
            antibodies.Add(newAntibody);
        }
    }

    IEnumerator doSpawn()
    {
        while (isActive)
        {
            //wait for our timer to elapse
            float startTime = Time.time;
            while (isActive && Time.time - startTime < spawnTimer) { yield return null; }
            //spawn
            Antibody newAntibody = Instantiate<Antibody>(antibodyPrefab);
            // insideUnitSphere gives any point within the radius, not only on the surface.
            newAntibody.transform.position = transform.position + Random.insideUnitSphere * spawnRadius;
            //generate a random speed
            float speed = Random.value * maxVelocity;
            //add velocity to spawned object
            newAntibody.speed = speed;
            newAntibody.targetHand = targetHand;
            //figure out the position were trying to hit, then use it to find a direction vector
            Rigidbody rb = newAntibody.GetComponent<Rigidbody>();
            // Aims from the spawner's position, not the antibody's, so the path runs parallel to
            // the spawner-to-hand line.
            rb.velocity = (targetHand.transform.position - transform.position).normalized * speed;
            antibodies.Add(newAntibody);
        }
    }


}
