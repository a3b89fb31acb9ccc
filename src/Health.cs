/*
 * Each physics step pulls two virus bodies toward their goal transforms and sends each health
 * value to its shader. The first time a health value reaches zero, it reinitialises the linked
 * level once.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public float[] health;
    public Virus[] hands;
    public Transform[] goal;
    public GameLevel gl;
    public bool alive = true;

    Rigidbody[] virus = new Rigidbody[2];

    void Start()
    {
        virus[0] = hands[0].GetComponent<Rigidbody>();
        virus[1] = hands[1].GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        for (int i = 0; i < 2; i++)
        {
            Vector3 dir = goal[i].position - virus[i].transform.position;
            // Velocity is proportional to distance: 0.1 m away gives 9 m/s, so the bodies slow as
            // they arrive.
            virus[i].velocity = dir * 90;
            virus[i].GetComponent<MeshRenderer>().material.SetFloat("_Progress", health[i]);

            if (health[i] <= 0 && alive && gl != null)
            {
                gl.init();
                // Stays false afterwards, so later zero health never reinits again.
                alive = false;
            }
        }
    }
}
