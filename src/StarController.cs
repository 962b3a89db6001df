/*
 * Scrolls the object down 4 units per second in physics steps, wraps it from below y -55 back to y
 * 28, and toggles its renderer every 0.1 s.
 */
using UnityEngine;

public class StarController : MonoBehaviour {
	float sTimer;
	// Update is called once per frame
	void Update () {
	
		if(transform.position.y < -55.0f){
			
			Vector3 temp = transform.position;
			temp.y = 28.0f;
			
			transform.position = temp;
		}

		if(Time.time - sTimer > 0.1f){
			
			transform.renderer.enabled = !transform.renderer.enabled;

			sTimer = Time.time;
		}
	}

	void FixedUpdate(){
		transform.Translate(Vector3.down * 4 * Time.deltaTime);
	}
}
