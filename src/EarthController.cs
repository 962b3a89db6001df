/*
 * Circles the world origin each frame and spins on its own axis each physics step.
 */
using UnityEngine;

public class EarthController : MonoBehaviour
{
	void Start ()
    {
	
	}

    void Update()
    {
        transform.RotateAround(Vector3.zero, Vector3.down, 8.0f * Time.deltaTime);
    }

    void FixedUpdate()
    {
        transform.Rotate(Vector3.down * 8.0f * Time.deltaTime);
    }
}
