/*
 * Controls the player's ship each frame: while MainGame reports the game begun and not over, it
 * fires a pair of bullets every half second, and swipes or arrow keys start short moves in one of
 * four directions. isFiring and isMoving gate these coroutines, so a new volley or step starts
 * only after the last one ends. When the ship passes the central box (x beyond ±5, y above 7 or
 * below -6), CameraMoves shifts the camera to follow it outside the bonus stage, while inside the
 * bonus stage Update pins the ship at the edge. isCameraMoved then lets MyShipMoves start
 * CameraBack once the ship returns. Two lights blink, and trigger hits end in a flame and a
 * MainGame.state change.
 */
using UnityEngine;
using System.Collections;

public class MyShipController : MonoBehaviour {

	//putting bullet
	public Transform fireSpot1;
	public Transform fireSpot2;
	public Rigidbody bullet;
	/// <summary>
	/// Set while a FireBullet coroutine runs, so Update starts the next volley only after the
	/// previous one's half-second wait ends.
	/// </summary>
	bool isFiring = false;
	public GameObject flame;
	/// <summary>
	/// Move speed in units per second; MyShipMoves also uses it to measure its 0.2-unit step.
	/// </summary>
	float mSpeed = 8;

	public GameObject lightR;
	public GameObject lightL;

	bool isMoving = false;
	public Camera mCamera;
	/// <summary>
	/// Set by CameraMoves and cleared by CameraBack; while it is true, any step that lands inside
	/// the central box starts a CameraBack.
	/// </summary>
	bool isCameraMoved = false;

	public AudioClip explosion;
	public AudioClip shoot;

	//windows control
	float screenW;
	/// <summary>
	/// Screen x marks at one, two and three quarters of the width, set in Start and used by
	/// CheckDir1.
	/// </summary>
	float w1, w2, w3;

	float sTimer;

	//mobile gesture for ihpone
	private Vector2 touchBegin;
	private Vector2 touchEnd;

	/// <summary>
	/// Ship position when CameraMoves last ran; Update compares against it, so the camera is
	/// recomputed only after the ship moves while past an edge.
	/// </summary>
	float prevX;
	float prevY;


	// Use this for initialization
	void Start () {
		screenW = Screen.width;
		w1 = screenW * 0.25f;
		w2 = screenW * 0.5f;
		w3 = screenW * 0.75f;
		mCamera = Camera.main;

		prevX = transform.position.x;
		prevY = transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		if (MainGame.isGameBegun == true && MainGame.isGameOver == false) {

			if(isFiring == false){
				this.StartCoroutine(FireBullet());
			}
		}


		//for iphone
		if(Input.touchCount > 0)
		{
				// touchBegin is set only on Began, so a swipe is measured from where the finger
				// first landed; touchEnd starts there too, so the last touch's end point is not used.
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					touchBegin = Input.GetTouch(0).position;
					touchEnd = touchBegin;
				}

				else if(Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					touchEnd = Input.GetTouch(0).position;

				}

				else if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					touchEnd = Input.GetTouch(0).position;
				}

			// This runs every frame while a finger is down, so a swipe held past the threshold
			// starts a new move each time the last one ends.
			float diff = Vector2.Distance(touchBegin, touchEnd);


			if(diff > 30){ //to avoid too subtle move
				// Example: begin (100,200) and end (40,210) give x_diff 60 and y_diff -10, so the
				// horizontal part wins, and a positive x_diff, a leftward finger, moves the ship
				// left (3).
				float x_diff = touchBegin.x - touchEnd.x;
				float y_diff = touchBegin.y - touchEnd.y;

				//left or right
				if(Mathf.Abs(x_diff) > Mathf.Abs(y_diff)){

					if(x_diff > 0){

						if(isMoving == false){
							this.StartCoroutine(MyShipMoves(3));
						}
					}
					else{

						if(isMoving == false){
							this.StartCoroutine(MyShipMoves(1));
						}

					}
				
				}
				//up or down
				else{
					// Screen y grows upward, so a positive y_diff is a downward swipe and moves
					// the ship down (2).
					if(y_diff > 0){

						if(isMoving == false){
							this.StartCoroutine(MyShipMoves(2));
						}
					}
					else{

						if(isMoving == false){
							this.StartCoroutine(MyShipMoves(4));
						}
					}
				}
			}


		}


		// for key board controller
		// A held key starts a new move only when the last one has ended, as a swipe does. Keys
		// start their moves together, so two held keys still move the ship diagonally.
		bool isFree = isMoving == false;
		if(Input.GetKey(KeyCode.RightArrow) && isFree){
			this.StartCoroutine(MyShipMoves(1));
		}
		if(Input.GetKey(KeyCode.LeftArrow) && isFree){
			this.StartCoroutine(MyShipMoves(3));	
		}
		if (Input.GetKey (KeyCode.UpArrow) && isFree) {
			this.StartCoroutine(MyShipMoves(4));
		}
		if(Input.GetKey(KeyCode.DownArrow) && isFree){
			this.StartCoroutine(MyShipMoves(2));
		}


		//for flicker lights
		if(Time.time - sTimer > 0.5f){
			
			// Both renderers flip every half second; sTimer starts at 0, so the first flip comes
			// once half a second of game time has passed.
			lightL.transform.renderer.enabled = !lightL.transform.renderer.enabled;
			lightR.transform.renderer.enabled = !lightR.transform.renderer.enabled;
			
			sTimer = Time.time;
		}


		//camera control
		if (transform.position.x >= 5.0f) {
				
			// The else-if chain handles only the first edge it meets, checking x before y. In the
			// bonus stage the ship is pinned at the edge and the camera stays put; otherwise the
			// camera follows only when the position differs from the one CameraMoves last saw.
			if(MainGame.isBonusStage){
				
				Vector3 temp = transform.position;
				temp.x = 5.0f;
				transform.position = temp;
				
			}
			else{
				
				if(transform.position.x != prevX){
					CameraMoves();
					
				}
			}
			
			
		} 

		else if (transform.position.x <= -5.0f) {
			if(MainGame.isBonusStage){
				
				Vector3 temp = transform.position;
				temp.x = -5.0f;
				transform.position = temp;
				
			}
			else{
				
				if(transform.position.x != prevX){
					CameraMoves();
					
				}
			}
				
		} 
		else if (transform.position.y >= 7.0f) {
			
			if(MainGame.isBonusStage){
				
				Vector3 temp = transform.position;
				temp.y = 7.0f;
				transform.position = temp;
				
			}
			else{
				
				if(transform.position.y != prevY){
					
					CameraMoves();
					
				}
			}
			
		} else if (transform.position.y <= -6.0f) {
			if(MainGame.isBonusStage){
				
				Vector3 temp = transform.position;
				temp.y = -6.0f;
				transform.position = temp;
				
			}
			else{
				
				if(transform.position.y != prevY){
					CameraMoves();
					
				}
			}
			
		}


	}



	/// <summary>
	/// Fires one volley from both spots, and the shot sound plays on about half of them, since
	/// integer Random.Range(0,2) returns 0 or 1. After 0.5 s the volley is counted in
	/// MainGame.fireCnt outside the bonus stage and isFiring is cleared, giving at most one volley
	/// per half second.
	/// </summary>
	IEnumerator FireBullet(){
		isFiring = true;

		if(Random.Range(0,2) == 1){
			this.audio.PlayOneShot(shoot);
		}

		Rigidbody bul = (Rigidbody)Instantiate(bullet, fireSpot1.position, fireSpot1.rotation);
		// The velocity comes from the prefab's transform, so both bullets get the same 50 units
		// per second along that forward axis.
		bul.velocity = bullet.transform.TransformDirection(Vector3.forward *50);

		Rigidbody bul2 = (Rigidbody)Instantiate(bullet, fireSpot2.position, fireSpot2.rotation);
		bul2.velocity = bullet.transform.TransformDirection(Vector3.forward *50);


		yield return new WaitForSeconds(0.5f);
		if (MainGame.isBonusStage == false) {
			MainGame.fireCnt++;		
		}

		isFiring = false;
		
	}

	/// <summary>
	/// Maps mouse x by screen quarter, from the right: right (1), up (4), down (2), left (3). For
	/// an 800-pixel screen the marks are 200, 400 and 600, so x 500 gives up.
	/// </summary>
	void CheckDir1(){
		if(Input.mousePosition.x > w3){ //RIGHT
			this.StartCoroutine(MyShipMoves(1));
		}
		else if(Input.mousePosition.x > w2){
			this.StartCoroutine(MyShipMoves(4));
		}
		else if(Input.mousePosition.x > w1){
			this.StartCoroutine(MyShipMoves(2));
		}
		else{
			this.StartCoroutine(MyShipMoves(3));
		}

		
		
	}

	/// <summary>
	/// Moves the ship in one direction (1 right, 2 down, 3 left, 4 up) with one Translate per frame
	/// until about 0.2 units are covered. At 8 units per second and 60 frames per second each frame
	/// moves about 0.13, so the step ends after two frames and about 0.27 units.
	/// </summary>
	IEnumerator MyShipMoves(int dir){
		isMoving = true;

		float sum = 0;
		
		// Before each frame's move, a ship past ±8 on either axis is pulled back to ±7.9.
		while(sum < 0.2f){

			//to avoid center part as a obstacle
			if(transform.position.x > 8.0f){
				Vector3 tPos = transform.position;
				tPos.x = 7.9f;
				transform.position = tPos;
			}
			if(transform.position.x < -8.0f){
				Vector3 tPos = transform.position;
				tPos.x = -7.9f;
				transform.position = tPos;
			}
			if(transform.position.y > 8.0f){
				Vector3 tPos = transform.position;
				tPos.y = 7.9f;
				transform.position = tPos;
			}
			if(transform.position.y < -8.0f){
				Vector3 tPos = transform.position;
				tPos.y = -7.9f;
				transform.position = tPos;
			}

			if(dir == 1){
				transform.Translate(Vector3.right * mSpeed * Time.deltaTime);

				//camera back
				if(transform.position.x > -5.0f && transform.position.x < 5.0f && 
				   transform.position.y > -6.0f && transform.position.y < 7.0f){
					
					// While the ship is inside x (-5, 5) and y (-6, 7) and the camera is still
					// offset, a CameraBack is started on each frame of the step that meets this.
					if(isCameraMoved){
						this.StartCoroutine(CameraBack(1));
					}
				}
			}
			else if(dir == 2){
				transform.Translate(Vector3.down * mSpeed * Time.deltaTime);
				//camera back
				if(transform.position.x > -5.0f && transform.position.x < 5.0f && 
				   transform.position.y > -6.0f && transform.position.y < 7.0f){
					
					if(isCameraMoved){
						this.StartCoroutine(CameraBack(2));
					}
				}
			}
			else if(dir == 3){
				transform.Translate(Vector3.left * mSpeed * Time.deltaTime);
				//camera back
				if(transform.position.x > -5.0f && transform.position.x < 5.0f && 
				   transform.position.y > -6.0f && transform.position.y < 7.0f){
					
					if(isCameraMoved){
						this.StartCoroutine(CameraBack(3));
					}
				}
			}
			else if(dir == 4){
				transform.Translate(Vector3.up * mSpeed * Time.deltaTime);
				//camera back
				if(transform.position.x > -5.0f && transform.position.x < 5.0f && 
				   transform.position.y > -6.0f && transform.position.y < 7.0f){
					
					if(isCameraMoved){
						this.StartCoroutine(CameraBack(4));
					}
				}

			}

			sum += mSpeed * Time.deltaTime;
			yield return 0;
		}
		
		isMoving = false;
	}
	

	/// <summary>
	/// Eases the camera toward its home at (0, 2.5, -15): each frame Lerp moves it by the fraction
	/// dist, which grows by 0.05 per second, so it starts slow and speeds up. Horizontal moves stop
	/// once camera x is within 0.1 of 0, vertical ones once y is within 0.1 of 2.5, and then the
	/// camera snaps home. In the bonus stage it only clears isCameraMoved.
	/// </summary>
	IEnumerator CameraBack(int dir){
		if(MainGame.isBonusStage == false){
			float dist = 0;
			while(true){
				if(dir == 1 || dir == 3){
					if( mCamera.transform.position.x >-0.1f && mCamera.transform.position.x < 0.1f){
						break;
					}
				}
				else if(dir == 2 || dir == 4){
					if( mCamera.transform.position.y > 2.4f && mCamera.transform.position.y < 2.6f){
						break;
					}
					
					
				}
				dist += Time.deltaTime * 0.05f;
				
				mCamera.transform.position = 
					Vector3.Lerp(mCamera.transform.position, new Vector3(0, 2.5f,-15), dist);
				yield return 0;
			}
			mCamera.transform.position = new Vector3(0, 2.5f,-15);
		}
		isCameraMoved = false;
	}

	/// <summary>
	/// Places the camera from the ship's position, starting each axis from home (0, 2.5), so an
	/// axis inside the box returns there. For example, ship x 6 gives camera x 1.5, ship y 7.5
	/// gives camera y 3.0, and ship y -7 gives 1.5. The camera's z is kept.
	/// </summary>
	void CameraMoves(){

		if(MainGame.isBonusStage == false){

			Vector3 pPos = transform.position; //my ship position
			float camPosX = 0;
			float camPosY = 2.5f;
			
			if(transform.position.x > 5.0f){
				camPosX = pPos.x - 4.5f;
			}
			if(transform.position.x < -5.0f){
				camPosX = pPos.x + 4.5f;
			}
			if(transform.position.y > 7.0f){
				camPosY = pPos.y - 7.0f + 2.5f;
			}
			if(transform.position.y < -6.0f){
				camPosY = pPos.y + 6.0f + 2.5f;
			}
			
			Vector3 dPos = mCamera.transform.position;
			dPos.x = camPosX;dPos.y = camPosY;
			mCamera.transform.position = dPos;
			prevX = transform.position.x;
			prevY = transform.position.y;
		}
		// This is set even in the bonus stage, where the camera is not moved.
		isCameraMoved = true;
	}
	
	
	/// <summary>
	/// A hit by any of the four tags leaves a flame, moves the ship to (0,0,-17), destroys the
	/// other object and sets MainGame.state: DEAD_PLAYER for BULLET2, FIRE_PLAYER for the rest.
	/// Hits are ignored once the game is over.
	/// </summary>
	void OnTriggerEnter(Collider col){	

		if(MainGame.isGameOver == false){

			//enemy's bullet
			if(col.transform.tag == "BULLET2" || col.transform.tag =="ENEMY" || col.transform.tag == "MovingEnemy" || col.transform.tag == "ALIEN"){
				Instantiate(flame, transform.position, transform.rotation);
				transform.position = new Vector3(0,0,-17);
				Destroy(col.gameObject);

				if(col.transform.tag == "BULLET2"){
					MainGame.state = MainGame.DEAD_PLAYER;
				}
				else{
					MainGame.state = MainGame.FIRE_PLAYER;
				}
			}
		}
		
	}
	
}
