/*
 * Drives one enemy through timed shots, a repeating sway that ends 2 units further back along its
 * own axis, and rare dives past the player ship. Its pace follows the main game's static flags,
 * and it writes the game state back there when it is hit or comes near. The player ship is found
 * lazily by its tag.
 */
using UnityEngine;
using System.Collections;

public class EnemyController : MonoBehaviour
{
	public Transform 	fireSpot;
	public Rigidbody 	bullet;
    public AudioClip    explosion;
    public AudioClip    shoot;

    private float    interval;
	private float    sTimer;
	private GameObject myShip;
	/// <summary>
	/// Sway speed. Update sets it to 3 while the stage ends and to 2 otherwise.
	/// </summary>
	private float eSpeed = 2.0f;
	private float aSpeed = 0.7f;

	private bool isFiring;
	private bool isIndiAttacking;
	private bool isMoving;
    private bool isOptionChanged1;
    private bool isOptionChanged2;
    private string ownTag;

    void Start ()
    {
		// The int overload excludes the upper bound, so the first interval is 5 to 9 seconds.
		interval	= Random.Range(5, 10);
        sTimer = Time.time;
        ownTag = transform.tag;
	}

	void Update ()
    {
        if (MainGame.isStageEnding)
        {
            // The two flags make each branch apply its settings once per change of the
            // stage-ending flag, rather than every frame.
            isOptionChanged1 = false;

            if (!isOptionChanged2)
            {
                isOptionChanged2 = true;
                interval = Random.Range(2, 5);
                eSpeed = 3.0f;
            }
        } 
        else if (!MainGame.isStageEnding)
        {
            isOptionChanged2 = false;

            if (!isOptionChanged1)
            {
                isOptionChanged1 = true;
                interval = Random.Range(3, 8);
                eSpeed = 2.0f;
            }
        }
        
		if (myShip == null) myShip = GameObject.FindGameObjectWithTag("MYSHIP");

		if (!isMoving && MainGame.isGameBegun && MainGame.isEnemyAllBuilt && !isIndiAttacking) StartCoroutine(EnemyMoves());

        if (!MainGame.isBonusStage)
        {
            if (Time.time - sTimer > interval && !isFiring) StartCoroutine(FireBullet());
            
            int ranValue;
            
            if (MainGame.isStageEnding) ranValue = 2000; 
            else ranValue = 5000;

            // There is one chance per frame in 2000 while the stage ends and one in 5000
            // otherwise. At 60 frames a second, that is about one dive every 33 or 83 seconds per
            // enemy.
            if (Random.Range(0, ranValue) == 999 && MainGame.isEnemyAllBuilt) StartCoroutine(IndiAttack());
        }
	}

	void LateUpdate()
	{
        // Past z = -1 the ship is moved to z = -17 and an explosion is shown there. Between -1 and
        // 4, only the attack state is set.
        if (transform.position.z < -1.0f)
        {
            if (transform.tag == "ENEMY" || transform.tag == "ALIEN")
            {
                MainGame.state = MainGame.STATE.ENEMY_FLY;
                myShip.transform.position = new Vector3(0, 0, -17);
                if (!MainGame.isGameOver) StartCoroutine(MyShipExplodes());
            }
        }
        else if (transform.position.z <= 4.0f)
        {
            if (transform.tag == "ENEMY" || transform.tag == "ALIEN")
            {
                MainGame.state = MainGame.STATE.ENEMY_INDI_ATTACK;
            }
        }
    }

    IEnumerator MyShipExplodes()
    {
        GameObject flame = Instantiate(Resources.Load("Prefabs/Explosion03c")) as GameObject;
		flame.transform.position = myShip.transform.position;
        yield return new WaitForSeconds(2.0f);
		Destroy (flame);
    }

	IEnumerator FireBullet()
	{
		isFiring = true;
        audio.PlayOneShot(shoot);
		Rigidbody clonedBullet1 = Instantiate(bullet, fireSpot.position, fireSpot.rotation) as Rigidbody; 
		clonedBullet1.velocity = bullet.transform.TransformDirection(-Vector3.forward * 32);
        yield return new WaitForSeconds(0.1f);
		// The timer restarts only after the 0.1 second wait, so shots are spaced the interval plus
		// 0.1 seconds apart.
		sTimer = Time.time;
		isFiring = false;
	}

	IEnumerator IndiAttack()
	{
		isIndiAttacking = true;

		// The retag means the LateUpdate checks, which look for ENEMY or ALIEN, no longer apply to
		// this enemy while it dives; the tag it started with comes back when it reappears.
		transform.tag = "MovingEnemy";
		
		if (myShip.transform.position.z > -3.0f)
		{
			Vector3 posA = transform.position;
			Vector3 posB = myShip.transform.position;
			// Reflects the enemy through the ship. An enemy at z = 20 and a ship at z = 0 give a
			// target of z = -20. Lerp only approaches the target, so the dive ends at -13, before
			// the 90% mark of -18.
			Vector3 destination = 2 * posB - posA;

			float destZ = destination.z * 0.9f;

			while (true)
			{
				if (transform == null) break;
				// A second dive that began during this one may have ended first; this one then
				// stops too, so the enemy does not dive again with its own tag back.
				if (!isIndiAttacking) break;
				
				if (transform.position.z <= -13.0f || transform.position.z <= destZ)
				{
					Vector3 newPos = transform.position;

					// Picks a whole-number spot between -6 and 6 across and between -4 and 4 up,
					// at the far depth of 22.
					int posX = Random.Range(-6, 7);
					int posY = Random.Range(-4, 5);

					newPos.z = 22;
					newPos.x = posX;
					newPos.y = posY;

					transform.position = newPos;
					transform.tag = ownTag;
					isIndiAttacking = false;
					break;
				}

				transform.position = Vector3.Lerp(transform.position, destination, aSpeed * Time.deltaTime);
				yield return 0;
			}
		}
	}

	IEnumerator EnemyMoves()
	{
		isMoving = true;

        // After a one second pause the enemy sways left 2, right 4 and left 2, ending where it
        // started, then moves 2 units back along its own axis.
        yield return new WaitForSeconds(1.0f);

        float sum = 0;
        while (sum < 2)
        {
            if (transform == null) break;
            
            transform.Translate(Vector3.left * eSpeed * Time.deltaTime);
            sum += eSpeed * Time.deltaTime;
            yield return 0;
        }

        sum = 0;
		while (sum < 4)
		{
            if (transform == null) break;
            
			transform.Translate(Vector3.right * eSpeed * Time.deltaTime);
			sum += eSpeed * Time.deltaTime;
			yield return 0;
		}

        sum = 0;
		while (sum < 2)
		{
            if (transform == null) break;
            
			transform.Translate(Vector3.left * eSpeed * Time.deltaTime);
			sum += eSpeed * Time.deltaTime;
			yield return 0;
		}

        sum = 0;
		while (sum < 2)
		{
            if (transform == null) break;
            
			transform.Translate(Vector3.back * eSpeed * Time.deltaTime);
			sum += eSpeed * Time.deltaTime;
			yield return 0;
		}

		isMoving = false;
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.transform.tag == "BULLET")
        {
			MainGame.state = MainGame.STATE.ENEMY_EXPLODE;
			MainGame.hitEnemyPos = transform.position;
			MainGame.hitEnemyTag = transform.tag;
			Destroy (transform.gameObject);
			Destroy (col.gameObject);
		}
	}
}
