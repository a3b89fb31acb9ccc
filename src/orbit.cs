using UnityEngine;

public class orbit : MonoBehaviour
{

    public Transform target;
    public Transform child;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(target);
        child.LookAt(target);
        // Drifts one unit per second along world X while both transforms keep facing the target.
        transform.Translate(Vector3.right * Time.deltaTime, Space.World);
    }
}
