using UnityEngine;

/// <summary>
/// One of the player's two viruses. It keeps to its hand while following is set, and raises
/// OnHitOtherVirus when it collides with the other virus.
/// </summary>
public class Virus : MonoBehaviour
{
    public float maxHealth = 3;
    public float currentHealth = 3;
    public AudioSource oof;
    public Transform hand;
    public bool following = true;

    public delegate void HitOtherVirus();
    public event HitOtherVirus OnHitOtherVirus;

    void Update()
    {
        if (following)
        {
            transform.position = hand.position;
        }
    }

    private void OnCollisionEnter(Collision _otherC)
    {
        if (_otherC.collider.GetComponent<Virus>() != null && OnHitOtherVirus != null)
        {
            OnHitOtherVirus();
        }
    }
}
