/*
 * Each frame it steers one antibody body straight at its target virus while followVirus is set.
 * When it collides with any Virus, it takes 0.5 health from it and plays its hurt sound.
 */
using UnityEngine;

public class Antibody : MonoBehaviour
{
    public Virus targetHand;

    public float speed;

    private Rigidbody myRB;
    // Start is called before the first frame update
    void Start()
    {
        myRB = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (followVirus)
        {
            // The velocity is replaced every frame, and normalizing it makes speed the exact
            // magnitude.
            myRB.velocity = (targetHand.transform.position - transform.position).normalized * speed;
        }
    }

    public bool followVirus;

    private void OnCollisionEnter(Collision _otherC)
    {
        Virus otherVirus = _otherC.collider.GetComponent<Virus>();
        if (otherVirus != null)
        {
            otherVirus.currentHealth -= 0.5f;
            otherVirus.oof.Play();
        }
    }
}
