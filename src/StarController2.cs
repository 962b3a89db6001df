/*
 * Scrolls the object down 4 units per second, wrapping it from below y -55 to y 28, without
 * blinking.
 */
using UnityEngine;

public class StarController2 : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	
		if(transform.position.y < -55.0f){
			
			Vector3 temp = transform.position;
			temp.y = 28.0f;
			
			transform.position = temp;
		}
	}



	void FixedUpdate(){
		transform.Translate(Vector3.down * 4 * Time.deltaTime);
	}
}
