/*
 * Runs the title screen. It starts the interstitial ad calls and loops a demo ship along a fixed
 * path, firing a pair of bullets every half second. It also flies eight enemies in from the lower
 * left, around two circles and into a grid. Each enemy runs its own coroutine, and all of them
 * share the row and column counters that pick their grid slots. The menu handlers load the main
 * level, show a notice for two seconds, or open the ad library's app list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cover : MonoBehaviour
{
    public GameObject myShip;
    public Transform fireSpot1;
    public Transform fireSpot2;
    public Rigidbody bullet;
    /// <summary>
    /// Static so other scripts can tell the title screen is up; it is set in Start and cleared just
    /// before the main level loads.
    /// </summary>
    public static  bool     isCoverOn               = false;

    private bool isLeaderboardPressed;
    private bool isMyShipMoving;
    /// <summary>
    /// Column of the next free grid slot. Every enemy coroutine shares it, and it is reset when a
    /// row fills.
    /// </summary>
    private int offsetX1;
	private float bTimer;
	private float baseX2;
	private float baseY2;

	void Start ()
    {
        Chartboost.CBBinding.init();
        Chartboost.CBBinding.showInterstitial(null);
        Chartboost.CBBinding.cacheInterstitial(null);
        isCoverOn           = true;
		bTimer				= Time.time;
		StartCoroutine (BuildEnemies2_L ());
	}

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
            // On the Android back key, the ad binding gets the first chance to handle it; the app
            // quits only when the binding declines.
            if (Chartboost.CBBinding.onBackPressed()) 
            { 
                return; 
            } 
            else 
            { 
                Application.Quit(); 
            }
        }

        // The flag is set inside the coroutine, so a new pass of the path starts only after the
        // last one has finished.
        if (!isMyShipMoving) StartCoroutine (MyShipMoves ());

		if (Time.time - bTimer > 0.5f)
		{
            if (myShip != null) FireBullets ();
			bTimer = Time.time;
		}
	}

    void OnGUI()
    {
        if (isLeaderboardPressed)
        {
            GUIStyle label = GUI.skin.GetStyle("Label");
            label.alignment = TextAnchor.MiddleCenter;
            // Integer division scales the size in whole steps of the screen width: 640 pixels
            // gives 44, while 480 gives 22 because 480 / 320 truncates to 1.
            label.fontSize = 22 * (Screen.width / 320);
            label.fontStyle = FontStyle.Normal;
            label.normal.textColor = Color.yellow;
            GUI.Label(new Rect(Screen.width * 0.5f - Screen.width * 0.3f, Screen.height * 0.6f, Screen.width * 0.6f, Screen.height * 0.2f), "Under Construction", label);
        }
    }

    /// <summary>
    /// At 3 units a second the ship goes right 2, left 4 and right 2, then up 2, down 4 and up 2,
    /// pausing 0.6 seconds after each leg and 1.2 seconds at the end.
    /// </summary>
    IEnumerator MyShipMoves()
    {
        isMyShipMoving = true;

        float sum = 0;
        while (sum < 2)
        {
            myShip.transform.Translate(Vector3.right * 3 * Time.deltaTime);
            sum += 3 * Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.6f);

        sum = 0;
        while (sum < 4)
        {
            myShip.transform.Translate(Vector3.left * 3 * Time.deltaTime);
            sum += 3 * Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.6f);

        sum = 0;
        while (sum < 2)
        {
            myShip.transform.Translate(Vector3.right * 3 * Time.deltaTime);
            sum += 3 * Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.6f);

        sum = 0;
        while (sum < 2)
        {
            myShip.transform.Translate(Vector3.up * 3 * Time.deltaTime);
            sum += 3 * Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.6f);

        sum = 0;
        while (sum < 4)
        {
            myShip.transform.Translate(Vector3.down * 3 * Time.deltaTime);
            sum += 3 * Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(0.6f);

        sum = 0;
        while (sum < 2)
        {
            myShip.transform.Translate(Vector3.up * 3 * Time.deltaTime);
            sum += 3 * Time.deltaTime;
            yield return 0;
        }
        yield return new WaitForSeconds(1.2f);

        isMyShipMoving = false;
    }

	IEnumerator BuildEnemies2_L ()
	{
		offsetX1 = 0;
		baseX2 = -3.0f;
		baseY2 = 3.5f;

		yield return new WaitForSeconds(0.1f);
    
		// Eight enemies appear at one spawn point 0.3 seconds apart, and each gets its index,
		// which later decides its grid slot.
		for (int i = 0; i < 8; i++)
		{
			GameObject enemy = Instantiate(Resources.Load("Prefabs/enemy")) as GameObject;
			enemy.transform.position = new Vector3(-17, -4, 24);
			StartCoroutine(EnemiesForm_2L(enemy, i));
        
			yield return new WaitForSeconds(0.3f);
		}
	}

	IEnumerator EnemiesForm_2L (GameObject enemy, int idx)
	{
		while (true)//stage 2 scene
		{
			if (enemy == null) break;

			if (enemy.transform.position.x > 5.3f)
			{
				break;
			}
			else
			{
				// The first leg orbits (-6, 5, 24) around the z axis at 80 degrees a second until
				// the enemy has crossed x = 5.3.
				enemy.transform.RotateAround(new Vector3(-6, 5, 24), Vector3.forward, 80 * Time.deltaTime);
			}
			yield return 0;
		}

		float sum = 0;
		while (true)//stage 2 scene
		{
			if (enemy == null) break;

			if (sum > 480.0f)
			{	
				break;
			}
			else
			{
				enemy.transform.RotateAround(new Vector3(0, 0, 24), Vector3.forward, 100 * Time.deltaTime);
				sum += 100 * Time.deltaTime;
			}
			yield return 0;
		}

		if (enemy != null)
		{
			// The shared row and column counters change as each enemy starts to ease in. Every
			// fourth one after the first moves down a row by 3 units and resets the column, so
			// the slots run four per row, 3 units apart from x = -3.
			if (idx % 4 == 0 && idx > 0)
			{
				baseY2 -= 3;
				offsetX1 = 0;
			}
        
			Vector3 endPos = new Vector3(baseX2 + offsetX1 * 3, baseY2, 20);
			// The column is advanced as soon as it is taken, so an enemy that starts easing before
			// the one ahead of it has arrived still takes the next slot.
			offsetX1++;
        
			float distance = Vector3.Distance(enemy.transform.position, endPos);
			sum = 0;
			// Each frame covers a fixed fraction of the remaining gap while sum counts 20 units a
			// second. The loop ends when sum reaches the starting distance, so the ease lasts
			// about distance / 20 seconds.
			while (true)
			{
				if (enemy == null) break;
            
				if (sum >= distance) 
				{
					break;
				}
				else
				{
					enemy.transform.position = Vector3.Lerp(enemy.transform.position, endPos, 20 * Time.deltaTime);
					sum += 20 * Time.deltaTime;
				}
				yield return 0;
			} 

			if (enemy != null) enemy.transform.rotation = Quaternion.identity;
		}
		else
		{
			// An enemy destroyed on the way still uses up its column, so the next one takes the
			// next column.
			offsetX1++;
		}
	}

	void FireBullets()
	{
		// Both clones get the same velocity, 50 units a second along the bullet prefab's forward
		// direction.
		Rigidbody clonedBullet1 = Instantiate(bullet, fireSpot1.position, fireSpot1.rotation) as Rigidbody; 
		clonedBullet1.velocity = bullet.transform.TransformDirection(Vector3.forward * 50);

		Rigidbody clonedBullet2 = Instantiate(bullet, fireSpot2.position, fireSpot2.rotation) as Rigidbody; 
		clonedBullet2.velocity = bullet.transform.TransformDirection(Vector3.forward * 50);
	}


    void PressStart()
    {
        isCoverOn       = false;
        Application.LoadLevel("MainGame");
    }

    void PressLeaderBoard()
    {
        StartCoroutine(ShowLeaderboard());
    }

    void PressMoreGames()
    {
        Chartboost.CBBinding.showMoreApps();  
    }

    IEnumerator ShowLeaderboard()
    {
        isLeaderboardPressed = true;
        yield return new WaitForSeconds(2.0f);
        isLeaderboardPressed = false;
    }
}
