/*
 * Destroys any object tagged BULLET that enters this trigger.
 */
using UnityEngine;

public class bgController : MonoBehaviour {

	void OnTriggerEnter(Collider col){	

		if(col.transform.tag == "BULLET"){
			Destroy(col.gameObject);
		}
		
	}
}
