/*
 * Destroys any object tagged BULLET2 that enters this trigger.
 */
using UnityEngine;

public class wallController : MonoBehaviour {

	void OnTriggerEnter(Collider col){	
		if(col.transform.tag == "BULLET2"){
			Destroy(col.gameObject);
		}
		
	}
}
