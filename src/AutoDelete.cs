/*
 * Destroys its own GameObject lifespan seconds after Start, using a coroutine wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoDelete : MonoBehaviour
{
	public float lifespan = 10; 
	void Start ()
    {
        StartCoroutine(Die());
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

	IEnumerator Die()
	{
		yield return new WaitForSeconds(lifespan);
		Destroy(gameObject);
		yield return null;
	}
}
