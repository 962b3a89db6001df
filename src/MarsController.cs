using UnityEngine;

public class MarsController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Orbits the origin at 8 degrees per second; FixedUpdate adds the spin.
		transform.RotateAround (Vector3.zero, Vector3.down, 8 * Time.deltaTime);
	}

	void FixedUpdate(){
		transform.Rotate(Vector3.down * 12 * Time.deltaTime);
	}
}
