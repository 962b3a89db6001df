/*
 * Runs one play session of a wave shooter: it builds each stage's enemy waves with coroutines that
 * fly enemies along arcs into rows, scores hits, tracks the player's spare fighters, and moves
 * between normal stages, a timed bonus stage on every stage number divisible by three, and a
 * result screen. Events arrive through the public static state and hit fields, which Update polls
 * each frame to start the matching coroutine; those coroutines reset state to IN_BATTLE before
 * their first yield. GetReady or GetBonusReady sets up each wave's counters, and GameOverWin or
 * GameOverLose ends it.
 */
using UnityEngine;
using System.Collections;
using Chartboost;

public class MainGame : MonoBehaviour {

	public AudioClip myShipExplodes;
	public AudioClip enemyExplodes;
	/// <summary>
	/// enemyCnt is the full wave size, both halves, set by GetReady and GetBonusReady; Update wins
	/// the stage when deadEnemyCnt reaches it.
	/// </summary>
	public static int enemyCnt;
	public static int fireCnt;
	public static int score;
	public static bool isGameBegun;
	public static bool isGameOver;
	public static bool isBonusStage;
	public static bool isEnemyAllBuilt;
	public static bool isStageEnding;
	/// <summary>
	/// Counts kills in the current normal stage plus one per FIRE_PLAYER loss; GetReady and
	/// GetBonusReady zero it.
	/// </summary>
	int deadEnemyCnt;
	/// <summary>
	/// The deadEnemyCnt value OnGUI last scanned for, so the tag scan runs only when the kill count
	/// changes.
	/// </summary>
	int checkedDeadEnemyCnt;
	/// <summary>
	/// Number of enemies each left-hand builder spawns; right-hand builders take indices halfCnt up
	/// to enemys[level]-1, e.g. 16 gives 0..7 on the left and 8..15 on the right.
	/// </summary>
	int halfCnt;
	int bestScore;
	int totalDeadEnemies;
	/// <summary>
	/// Kill count past which isStageEnding turns on; GetReady sets it to 66% of enemyCnt,
	/// truncated.
	/// </summary>
	int stageEndingCnt;
	float screenW, screenH;
	bool isLeaderboardPressed;
	bool isEnemyClose;
	/// <summary>
	/// Picks one of four builder orders, 0 to 3, and so which right-hand formation coroutine raises
	/// isEnemyAllBuilt.
	/// </summary>
	int mode;
	string screen_msg;

	public GameObject bEnemy;
	public GameObject cEnemy;
	public GameObject flame;

	Camera mCamera;

	UILabel l_score;
	UILabel l_bestScore;
	UILabel l_shotsTaken;
	UILabel l_aliensKilled;
	UILabel l_percentHit;
	/// <summary>
	/// Must hold the hit's tag and position by the time Update sees HIT_ENEMY, since EraseHitEnemy
	/// copies them on that frame.
	/// </summary>
	public static string hitEnemyTag;
	public static Vector3 hitEnemyPos;
	Texture2D bg1, bg2;
	Transform background;

	/// <summary>
	/// Indexed by the fighter count after FighterLaunch decrements it, so launches starting from 3
	/// hide icons 2, 1, then 0.
	/// </summary>
	public GameObject[] fighterIcon = new GameObject[3];
	public GameObject fighterIcons;
	public GameObject lbl_message;
	UILabel l_message;
	public GameObject myShip;
	public GameObject resultUI;
	public GameObject stars;

	int stage = 1, level = 1;
	int fighterCnt = 3;
	/// <summary>
	/// Both arrays are indexed by level, which stays 1 to 9; each half of a wave is enemys/2
	/// enemies and always fills exactly two rows of newLine columns (8 = 2×4, 10 = 2×5, 12 = 2×6).
	/// </summary>
	int[] enemys = new int[] {16,16,16,16,16,20,20,20,20,24,24};
	int[] newLine = new int[] {4,4,4,4,4,5,5,5,5,6,6};
	float eSpeed = 6f;
	float waitUntilNext = 8f;
	/// <summary>
	/// Left edge and current row height of each formation group; the formation coroutines lower the
	/// Y values by 3 as each new row starts, so the values change while a wave is flying in.
	/// </summary>
	float baseX1, baseX2, baseY1, baseY11, baseY2, baseY22;
	/// <summary>
	/// Shared spawn point for the bonus waves; each bonus builder overwrites only the axes it sets,
	/// so the others keep the last wave's values.
	/// </summary>
	Vector3 originalPos = new Vector3(0f,0f,40f);
	float bSpeed = 30f;   // bonusgame

	const int IN_BATTLE = 0;
	public const int DEAD_PLAYER = 1;
	public const int FIRE_PLAYER = 3;
	const int HIT_ENEMY = 4;
	const int LOSE_SIEGE = 6;
	/// <summary>
	/// Publishes the private state codes under other names: ENEMY_EXPLODE is 4, ENEMY_FLY is 6,
	/// ENEMY_INDI_ATTACK is 9.
	/// </summary>
	public static class STATE {
		public const int ENEMY_EXPLODE = HIT_ENEMY, ENEMY_FLY = LOSE_SIEGE, ENEMY_INDI_ATTACK = 9;
	}
	public static int state = IN_BATTLE;


	//---------------------
	// Use this for initialization
	void Start() {

		screenW = Screen.width;
		screenH = Screen.height;
		mCamera = Camera.main;

		l_message = (UILabel)lbl_message.GetComponent (typeof(UILabel));

		bestScore = PlayerPrefs.GetInt ("BESTSCORE");
		// These are static and outlive the scene, so a game started from the title again begins
		// with no score, no shots and no bonus stage.
		score = 0;
		fireCnt = 0;
		isBonusStage = false;

		bg1 = Resources.Load ("Textures/bg_black") as Texture2D;
		bg2 = Resources.Load ("Textures/space-03") as Texture2D;
		background = GameObject.Find ("background").transform;
		StartCoroutine (DisplayStage(string.Empty));
		// FighterLaunch runs to its first yield here, so it measures the ship's distance to the
		// origin before GetReady moves the ship there.
		StartCoroutine (FighterLaunch ());
		GetReady ();
	}


	//-------------------
	// Update is called once per frame
	void Update() {

		if (Input.GetKeyUp (KeyCode.Escape)) {
			resultUI.SetActive(false);
			Application.LoadLevel("Cover");
		}

		// While isGameOver is true no GameOverLose starts, and the loss code stays in state until
		// FighterLaunch clears isGameOver.
		if (state == DEAD_PLAYER || state == FIRE_PLAYER) {							//1,3
			if (!isGameOver)
				StartCoroutine (GameOverLose(state));
		}
		else if (state == HIT_ENEMY) {													//4
			StartCoroutine(EraseHitEnemy());
		}
		else if (state == LOSE_SIEGE) {													//6
			if (!isGameOver)
				StartCoroutine (GameOverLose(state));
		}

		// GameOverWin clears isGameBegun before its first yield, so this starts it only once per
		// stage although the test runs every frame.
		if (enemyCnt == deadEnemyCnt && isGameBegun) {
			StartCoroutine (GameOverWin ());
		}

		// ENEMY_INDI_ATTACK only triggers the warning. It is reset to IN_BATTLE at once so the
		// warning starts once per signal.
		if (state == STATE.ENEMY_INDI_ATTACK) {
			state = IN_BATTLE;
			if (!isGameOver)
				StartCoroutine(DisplayEnemyClose());
		}
	}


	//--------------------
	// OnGUI
	private void OnGUI () {

		if (isGameBegun && !isGameOver) {
			if (deadEnemyCnt != checkedDeadEnemyCnt) {
				checkedDeadEnemyCnt = deadEnemyCnt;
				int cnt = CheckEnemies();
				// With 32 enemies stageEndingCnt is 21, so the 22nd kill sets isStageEnding.
				if (deadEnemyCnt > stageEndingCnt) {
					isStageEnding = true;
				}
				// This is a second way to win: the whole wave is built and no tagged enemies are
				// left, even if the kill count lags behind.
				if (cnt <= 0 && isEnemyAllBuilt) {
					StartCoroutine(GameOverWin());
				}
			}

			// All three blocks change the same skin Label style, so each sets every property it
			// depends on.
			GUIStyle style = GUI.skin.GetStyle("Label");
			style.alignment = TextAnchor.MiddleRight;
			// The scale factor is truncated before multiplying: an 800-pixel-wide screen gives
			// (int)2.5 = 2 and a font size of 60.
			style.fontSize = 30 * (int)(screenW / 320.0f);
			style.fontStyle = FontStyle.Normal;
			style.normal.textColor = Color.yellow;
			// Right-aligned in a box from 60% to 95% of the screen width.
			GUI.Label(new Rect(screenW-screenW*0.4f, screenH*0.02f, screenW*0.35f, screenH*0.1f), score.ToString(), style);
		}

		if (isLeaderboardPressed) {
			GUIStyle style2 = GUI.skin.GetStyle("Label");
			style2.alignment = TextAnchor.MiddleCenter;
			style2.fontSize = 22 * (int)(Screen.width / 320.0f);
			style2.fontStyle = FontStyle.Normal;
			style2.normal.textColor = Color.yellow;
			GUI.Label (new Rect (Screen.width * 0.5f - Screen.width * 0.3f, Screen.height * 0.6f, Screen.width * 0.6f, Screen.height * 0.2f), "Under Construction", style2);
		}

		if (isEnemyClose) {
			GUIStyle style3 = GUI.skin.GetStyle("Label");
			style3.alignment = TextAnchor.MiddleCenter;
			style3.fontSize = 22 * (int)(Screen.width / 320.0f);
			style3.fontStyle = FontStyle.Normal;
			style3.normal.textColor = Color.red;
			GUI.Label (new Rect (Screen.width * 0.5f - Screen.width * 0.4f, Screen.height * 0.7f, Screen.width * 0.8f, Screen.height * 0.2f), screen_msg, style3);
		}
	}

	//----------------- Enemy Close ---------------------------
	IEnumerator DisplayEnemyClose () {

		// A second signal within the 2 s display is ignored rather than restarting the timer.
		if (isEnemyClose == false) {
			isEnemyClose = true;
			screen_msg = "Emergency!! Aliens close to the Defence line";
			yield return new WaitForSeconds (2f);
			isEnemyClose = false;
		}
	}
	
	//----- enemy hit -----
	IEnumerator EraseHitEnemy() {
		// State is reset first so Update does not start this coroutine again on the next frame.
		// The hit's tag and position are taken at once, so a hit in a later frame starts its own
		// coroutine during the 0.5 s flame delay and keeps its own values.
		state = IN_BATTLE;

		audio.PlayOneShot (enemyExplodes);

		string enemyTag = hitEnemyTag;
		Vector3 enemyPos = hitEnemyPos;
		GameObject mFlame = Instantiate (flame, enemyPos, Quaternion.identity) as GameObject;
		yield return new WaitForSeconds (0.5f);
		Destroy (mFlame);

		// Bonus kills are not counted, so the bonus stage ends only when GetBonusReady's timer
		// calls GameOverWin.
		if (isBonusStage == false)
			deadEnemyCnt ++;

		int points;
		if (isBonusStage == true)	points = 400;
		else {
			if(enemyTag == "MovingEnemy")
				points = 300;
			else if (enemyTag == "ALIEN")
				points = 100;
			else 
				points = 200;
		}

		score += points;
		// Random.Range with int arguments excludes the maximum, so this is 0 or 1 and the point
		// mark shows on about half the hits.
		if(Random.Range(0,2) == 0)
			StartCoroutine(ShowPoints(points, enemyPos));
	}

	//--- point mark -----
	IEnumerator ShowPoints(int points, Vector3 pos) {
		// The prefab is chosen by value, e.g. a 300-point kill loads Prefabs/num_300.
		GameObject pointMark = Instantiate (Resources.Load("Prefabs/num_" + points)) as GameObject;
		pos.y += 0.5f;
		pointMark.transform.position = pos;
		yield return new WaitForSeconds (1.0f);
		Destroy (pointMark);
	}

	//----- set enemy flow for each stage: select enemy marching order -----
	IEnumerator SetEnemyLine0() {
		StartCoroutine(BuildEnemies1_L());
		StartCoroutine(BuildEnemies1_R());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies2_L());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies2_R());
		yield return new WaitForSeconds(waitUntilNext);
	}

	/// <summary>
	/// All four groups start apart, so at 8 s spacing the last group begins 24 s in.
	/// </summary>
	IEnumerator SetEnemyLine1() {
		StartCoroutine(BuildEnemies1_L());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies1_R());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies2_L());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies2_R());
		yield return new WaitForSeconds(waitUntilNext);
	}

	/// <summary>
	/// Mirrors SetEnemyLine0 with the alien pair first.
	/// </summary>
	IEnumerator SetEnemyLine2() {
		StartCoroutine(BuildEnemies2_L());
		StartCoroutine(BuildEnemies2_R());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies1_L());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies1_R());
		yield return new WaitForSeconds(waitUntilNext);
	}

	IEnumerator SetEnemyLine3() {
		StartCoroutine(BuildEnemies2_L());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies1_L());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies2_R());
		yield return new WaitForSeconds(waitUntilNext);
		StartCoroutine(BuildEnemies1_R());
		yield return new WaitForSeconds(waitUntilNext);
	}
	// ------------------------------------------
	//--- 1-left ---
	IEnumerator BuildEnemies1_L() {

		// SetStage1 puts baseY1 back to 4.5, so this group counts its rows down from the top
		// again.
		SetStage1 ();

		for (int i = 0; i < halfCnt; i ++) {
			GameObject enemy = Instantiate(Resources.Load("Prefabs/enemy")) as GameObject;
			enemy.transform.position = new Vector3(0f, 17, 24);
			StartCoroutine(EnemiesForm_1L(enemy, i));
			// With 0.3 s spacing, eight enemies take 2.1 s to appear and reach the row logic in
			// index order.
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	//--- 1-right ---
	IEnumerator BuildEnemies1_R() {

		SetStage1 ();
		// Puts the right half's rows 6 below the left half's: with baseY1 at 4.5 they land at -4.5
		// and -7.5 while the left half uses 1.5 and -1.5.
		baseY11 = baseY1 - 6f;

		for (int i = halfCnt; i < enemys[level]; i ++) {
			GameObject enemy = Instantiate(Resources.Load("Prefabs/enemy")) as GameObject;
			enemy.transform.position = new Vector3(0f, 17, 26f);
			StartCoroutine(EnemiesForm_1R(enemy, i));
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Chooses the left edge so a row of 3-unit spacing centers on x = 0: 4 columns from -4.5, 5
	/// from -6, 6 from -7.5; the stage limits match the levels where newLine changes.
	/// </summary>
	void SetStage1() {
		if (stage > 8) {
			baseX1 = -7.5f;
			baseY1 = 4.5f;
		}
		else if (stage > 4) {
			baseX1 = -6f;
			baseY1 = 4.5f;
		}
		else {
			baseX1 = -4.5f;
			baseY1 = 4.5f;
		}
	}

	/// <summary>
	/// Same as SetStage1 for the alien groups, starting 1.5 further right and from row height 6,
	/// e.g. stage 1 columns at -3, 0, 3 and 6.
	/// </summary>
	void SetStage2() {
		if (stage > 8) {
			baseX2 = -6f;
			baseY2 = 6f;
		}
		else if (stage > 4) {
			baseX2 = -4.5f;
			baseY2 = 6f;
		}
		else {
			baseX2 = -3f;
			baseY2 = 6f;
		}
	}
	//--- 2-left ---
	IEnumerator BuildEnemies2_L() {

		SetStage2();

		for (int i = 0; i < halfCnt; i ++) {
			GameObject enemy = Instantiate(Resources.Load("Prefabs/alien")) as GameObject;
			enemy.transform.position = new Vector3(-17, -4, 24);
			StartCoroutine(EnemiesForm_2L(enemy, i));
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	//--- 2-right ---
	IEnumerator BuildEnemies2_R() {

		SetStage2 ();
		// The right alien half starts its rows at 0, six below the left half.
		baseY22 = baseY2 - 6f;

		for (int i = halfCnt; i < enemys[level]; i ++) {
			GameObject enemy = Instantiate(Resources.Load("Prefabs/alien")) as GameObject;
			enemy.transform.position = new Vector3(17, -4, 26);
			StartCoroutine(EnemiesForm_2R(enemy, i));
			yield return new WaitForSeconds(0.3f);
		}
	}


	/// <summary>
	/// Pushes the enemy 20 units along its local back axis at eSpeed, summing the same step it
	/// moves so the total is 20 at any frame rate, and stops if the enemy is destroyed.
	/// </summary>
	IEnumerator EnemyComes(GameObject enemy, int cnt) {
		float distance = 0;

		while (distance < 20f) {
			if(enemy == null) break;
			enemy.transform.Translate(Vector3.back * eSpeed * Time.deltaTime);
			distance += eSpeed * Time.deltaTime;
			yield return null;
		}
	}


	//sequencial move to declined hat shape
	IEnumerator EnemiesForm_1L(GameObject enemy, int idx) {

		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.y < -5f) break;
			enemy.transform.RotateAround (new Vector3(14f, 3f, 24f), Vector3.forward, 60.0f * Time.deltaTime);
			yield return null;
		}
		float sum = 0;
		while (true) {
			if(enemy == null) break;
			// 240° at 100° per second takes 2.4 s.
			if(sum > 240) break;
			enemy.transform.RotateAround (new Vector3(1.1f, -3.8f, 24f), Vector3.forward, 100.0f * Time.deltaTime);
			sum += 100.0f * Time.deltaTime;
			yield return null;
		}
		
		if (enemy == null)	yield break;
		// Indices 0 and newLine start a row: with newLine 4, index 0 lowers baseY1 from 4.5 to 1.5
		// and index 4 lowers it to -1.5.
		if (idx % newLine[level] == 0) baseY1 -= 3;						//new lane
		int newIdx = idx;
		// Folds the second row back to column 0, e.g. index 5 with newLine 4 becomes column 1.
		if (newIdx > newLine[level] - 1)	newIdx -= newLine[level];
		
		Vector3 endPos = new Vector3(baseX1 + newIdx * 3f, baseY1, 20f);			//end position
		float distance = Vector3.Distance (enemy.transform.position, endPos);

		sum = 0;
		while (true) {
			if(enemy == null) break;
			if(sum >= distance) break;
			// Lerp with factor 12·dt approaches the slot exponentially; the loop stops once 12·dt
			// summed reaches the starting distance, e.g. 9 units ends after 0.75 s, close to but
			// not exactly on endPos.
			enemy.transform.position = Vector3.Lerp (enemy.transform.position, endPos, 12 * Time.deltaTime);
			sum += 12 * Time.deltaTime ;
			yield return null;
		}

		// Clears the tilt that RotateAround built up during the arcs.
		if(enemy != null)
			enemy.transform.rotation = Quaternion.identity;
	}

	//sequencial move to declined hat shape
	IEnumerator EnemiesForm_1R(GameObject enemy, int idx) {

		// Turns the global index into a 0-based position within the right half, so row and column
		// math matches the left half.
		idx -= halfCnt;

		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.y < -5f) break;
			// Mirror of the left arc on the z = 26 plane, turning the other way.
			enemy.transform.RotateAround (new Vector3(-14f, 3f, 26f), Vector3.back, 60.0f * Time.deltaTime);
			yield return null;
		}
		float sum = 0;
		while (true) {
			if(enemy == null) break;
			if(sum > 240) break;
			enemy.transform.RotateAround (new Vector3(-1f, -3.8f, 26f), Vector3.back, 100.0f * Time.deltaTime);
			sum += 100.0f * Time.deltaTime;
			yield return null;
		}

		if (enemy != null) {
			if (idx % newLine[level] == 0)	baseY11 -= 3;	// new lane
			int newIdx = idx;
			if (newIdx > newLine[level] - 1) newIdx -= newLine[level];
		
			Vector3 endPos = new Vector3(baseX1 + newIdx * 3f, baseY11, 20f);			//end position
			float distance = Vector3.Distance (enemy.transform.position, endPos);
			sum = 0;
			while (true) {
				if(enemy == null) break;
				if (sum >= distance) break;
				enemy.transform.position = Vector3.Lerp (enemy.transform.position, endPos, 12 * Time.deltaTime);
				sum += 12 * Time.deltaTime;
				yield return null;
			}
			if (enemy != null) enemy.transform.rotation = Quaternion.identity;
		}

		// This check sits outside the null test, so the last right-half enemy sets the flag
		// whether it reached its slot or was destroyed on the way.
		if (mode > 1) {		// 2,3
			if (idx >= halfCnt - 1)
				isEnemyAllBuilt = true;
		}
	}

	/// <summary>
	/// Flies one left-half alien along an arc around (-6, 5) until x passes 5.3, a full 360° loop
	/// around the axis at 100° per second (3.6 s), then eases into its slot at rate 14.
	/// </summary>
	IEnumerator EnemiesForm_2L(GameObject enemy, int idx) {
		
		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.x > 5.3f) break;
			enemy.transform.RotateAround (new Vector3(-6f,5f, 24f), Vector3.forward, 80.0f * Time.deltaTime);
			yield return null;
		}
		float sum = 0;
		while (true) {
			if(enemy == null) break;
			if(sum > 360) break;
			enemy.transform.RotateAround (new Vector3(0f,0f, 24f), Vector3.forward, 100.0f * Time.deltaTime);
			sum += 100.0f * Time.deltaTime;
			yield return null;
		}

		if (enemy != null) {
			if (idx % newLine[level] == 0) baseY2 -= 3;
			int newIdx = idx;
			if (newIdx > newLine[level] - 1)  newIdx -= newLine[level];
			
			Vector3 endPos = new Vector3 (baseX2 + newIdx * 3f, baseY2, 20f);			//end position
			float distance = Vector3.Distance (enemy.transform.position, endPos);
			
			sum = 0;
			while (true) {
				if(enemy == null) break;
				if(sum >= distance) break;
				enemy.transform.position = Vector3.Lerp(enemy.transform.position, endPos, 14 * Time.deltaTime);
				sum += 14 * Time.deltaTime ;
				yield return null;
			}
			if(enemy != null) enemy.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Mirror of EnemiesForm_2L for the right half on z = 26; in modes 0 and 1 its last enemy also
	/// raises isEnemyAllBuilt.
	/// </summary>
	IEnumerator EnemiesForm_2R(GameObject enemy, int idx) {
		idx -= halfCnt;
		
		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.x < -5.3f) break;
			enemy.transform.RotateAround (new Vector3(6f,5f, 26f), Vector3.back, 80.0f * Time.deltaTime);
			yield return null;
		}
		float sum = 0;
		while (true) {
			if(enemy == null) break;
			if(sum > 360) break;
			enemy.transform.RotateAround (new Vector3(0f,0f, 26f), Vector3.back, 100.0f * Time.deltaTime);
			sum += 100.0f * Time.deltaTime;
			yield return null;
		}

		if (enemy != null) 	{
			if (idx % newLine[level] == 0)	baseY22 -= 3;
			int newIdx = idx;
			if (newIdx > newLine[level] - 1)	newIdx -= newLine[level];
			
			Vector3 endPos = new Vector3 (baseX2 + newIdx * 3f, baseY22, 20f);			//end position
			float distance = Vector3.Distance (enemy.transform.position, endPos);
			
			sum = 0;
			while (true) {
				if(enemy == null) break;
				if(sum >= distance) break;
				enemy.transform.position = Vector3.Lerp(enemy.transform.position, endPos, 14 * Time.deltaTime);
				sum += 14 * Time.deltaTime ;
				yield return null;
			}
			if(enemy != null) enemy.transform.rotation = Quaternion.identity;
		}

		if (mode < 2) {		// mode: 0,1
			if (idx >= halfCnt - 1)	isEnemyAllBuilt = true;
		}
	}

	// ------ bonus game ------
	//----- build and move straight ----------
	IEnumerator StraightMove() {
		// Int Range excludes the maximum, so the column is -1, 0 or 1.
		int baseX = Random.Range (-1, 2);
		originalPos.x = baseX;
		for (int i=0; i<12; i ++) {
			GameObject enemy = Instantiate(bEnemy, originalPos, Quaternion.identity) as GameObject;
			StartCoroutine(MoveStraight(enemy));
			yield return new WaitForSeconds(0.4f);
		}
	}

	/// <summary>
	/// Flies 20 units toward the camera, veers up and left, then flies 20 units away and destroys
	/// the enemy; the diagonal vector is not normalized, so the 6 counted units move it about 8.5.
	/// </summary>
	IEnumerator MoveStraight (GameObject enemy) {

		float sum = 0;
		while (sum < 20f) {
			if(enemy == null) break;
			enemy.transform.Translate(Vector3.back * bSpeed * Time.deltaTime);
			sum += bSpeed * Time.deltaTime;
			yield return null;
		}

		sum = 0;
		while (sum < 6f) {
			if(enemy == null) break;
			enemy.transform.Translate(new Vector3(-1, 1, 0) * bSpeed * Time.deltaTime);
			sum += bSpeed * Time.deltaTime;
			yield return null;
		}

		sum = 0;
		while (sum < 20f) {
			if(enemy == null) break;
			enemy.transform.Translate(Vector3.forward * bSpeed * Time.deltaTime);
			sum += bSpeed * Time.deltaTime;
			yield return null;
		}

		Destroy (enemy);
	}

	//---------- build and move round ----------
	IEnumerator RoundMove() {
		int baseY = Random.Range (-2, 3);
		originalPos.y = baseY;
		for (int i=0; i < 12; i ++) {
			GameObject enemy = Instantiate(cEnemy, originalPos, Quaternion.identity) as GameObject;
			StartCoroutine(MoveRound(enemy));
			yield return new WaitForSeconds(0.5f);
		}
	}

	IEnumerator MoveRound(GameObject enemy) {

		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.z <= 20) break;
			// The pivot's height is read from originalPos every frame, so it follows any later
			// change to that shared field.
			enemy.transform.RotateAround(new Vector3(3f, originalPos.y, 30f), Vector3.down, 80.0f * Time.deltaTime);
			yield return null;
		}
		
		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.z > 40) break;
			enemy.transform.RotateAround(new Vector3(-3f, originalPos.y, 30f), Vector3.down, 80.0f * Time.deltaTime);
			yield return null;
		}

		Destroy (enemy);
	}

	//------------ build and move zigzag ------------
	IEnumerator ZigzagMove() {
		int baseY = Random.Range (0, 3);
		originalPos.x = -5;
		originalPos.y = baseY;
		for (int i = 0; i < 12; i ++) {
			GameObject enemy = Instantiate(bEnemy, originalPos, Quaternion.identity) as GameObject;
			StartCoroutine(MoveZigzag(enemy));
			yield return new WaitForSeconds(0.4f);
		}
	}

	/// <summary>
	/// Bounces between x = -5 and 5 while creeping toward the camera until z reaches 20, sinks 4
	/// units over about 1.3 s, then zigzags back out past z = 40.
	/// </summary>
	IEnumerator MoveZigzag(GameObject enemy) {
		float speed = 12;
		Vector3 dir = new Vector3(1, 0, -0.25f);

		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.z <= 20f) break;
			if (enemy.transform.position.x >= 5f)
				dir = new Vector3(-1, 0, -0.25f);
			if (enemy.transform.position.x <= -5f)
				dir = new Vector3(1, 0, -0.25f);
			enemy.transform.Translate(dir * speed * Time.deltaTime);
			yield return null;
		}

		float sum = 0;
		while (sum < 4f) {
			if(enemy == null) break;
			enemy.transform.Translate(Vector3.down * 3 * Time.deltaTime);
			sum += 3 * Time.deltaTime;
			yield return null;
		}

		dir = new Vector3(1, 0, 0.25f);
		
		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.z > 40f) break;
			if (enemy.transform.position.x >= 5f)
				dir = new Vector3(-1, 0, 0.4f);
			if (enemy.transform.position.x <= -5f)
				dir = new Vector3(1, 0, 0.4f);
			enemy.transform.Translate(dir * speed * Time.deltaTime);
			yield return null;
		}

		Destroy (enemy);
	}

	//----------- build and move spiral ------------
	IEnumerator SpiralMove() {
		int baseY = Random.Range (-2, 3);
		originalPos.y = baseY;
		for (int i = 0; i < 12; i ++) {
			GameObject enemy = Instantiate(cEnemy, originalPos, Quaternion.identity) as GameObject;
			// Each enemy sits at its spawn point for 0.6 s before its spiral starts.
			yield return new WaitForSeconds(0.6f);
			StartCoroutine(MoveSpiral(enemy));
		}
	}

	/// <summary>
	/// Angle comes from Time.time, so all spiralling enemies share one phase and differ only in
	/// radius and depth.
	/// </summary>
	IEnumerator MoveSpiral(GameObject enemy) {
		float unit = 1;
		float freq = 5f;
		
		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.z <= 20) break;
			Vector3 nPos = enemy.transform.position;
			nPos.x = unit * Mathf.Cos (Time.time * freq);
			nPos.y = unit * Mathf.Sin (Time.time * freq);
			nPos.z -= (Time.deltaTime * 2);
			enemy.transform.position = nPos;
			unit += Time.deltaTime * 0.5f;
			yield return null;
		}
		// Falling from z 40 to 20 at 2 per second takes 10 s, which grows the radius from 1 to 6,
		// so the return leg keeps 6 to avoid a jump.
		unit = 6;
		
		while (true) {
			if(enemy == null) break;
			if (enemy.transform.position.z > 40) break;
			Vector3 nPos = enemy.transform.position;
			nPos.x = unit * Mathf.Cos (Time.time * freq);
			nPos.y = unit * Mathf.Sin (Time.time * freq);
			nPos.z += (Time.deltaTime * 6);
			enemy.transform.position = nPos;
			yield return null;
		}

		Destroy(enemy);
	}


	//--------- Game Over Lose ---------
	IEnumerator GameOverLose(int mode) {
		// Reset at once so Update does not start another loss on the next frame.
		state = IN_BATTLE;
		// The enemy involved in a FIRE_PLAYER loss counts as dead, so the wave can still be
		// cleared by count.
		if (mode == FIRE_PLAYER)  deadEnemyCnt ++;

		audio.PlayOneShot (myShipExplodes);

		// fighterCnt counts spare fighters: it is 2 after the first launch, so the third loss
		// finds 0 and ends the game; a LOSE_SIEGE ends it at once.
		if (fighterCnt <= 0 || mode == LOSE_SIEGE) {			// = 0, = 6
			totalDeadEnemies += deadEnemyCnt;
			isGameBegun = false;
			isGameOver = true;
			yield return new WaitForSeconds (0.6f);

			if (mode == LOSE_SIEGE) {							// = 6
				l_message.text = "Defence Broken";
				yield return new WaitForSeconds(2.0f);
				l_message.text = string.Empty;
			}

			resultUI.SetActive(true);
			
			GameObject r_score = GameObject.Find ("lbl_score");
			l_score = (UILabel)r_score.GetComponent(typeof(UILabel));
			
			GameObject r_highScore = GameObject.Find ("lbl_highScore");
			l_bestScore = (UILabel)r_highScore.GetComponent(typeof(UILabel));
			
			GameObject r_shotsTaken = GameObject.Find ("lbl_shotsTaken");
			l_shotsTaken = (UILabel)r_shotsTaken.GetComponent(typeof(UILabel));
			
			GameObject r_aliensKilled = GameObject.Find ("lbl_aliensKilled");
			l_aliensKilled = (UILabel)r_aliensKilled.GetComponent(typeof(UILabel));

			GameObject r_percentHit = GameObject.Find ("lbl_percentHit");
			l_percentHit = (UILabel)r_percentHit.GetComponent(typeof(UILabel));

			if (score > bestScore) {
				bestScore = score;
				PlayerPrefs.SetInt ("BESTSCORE", bestScore);
			}
			l_score.text = score.ToString ();
			l_bestScore.text = bestScore.ToString ();
			l_shotsTaken.text = fireCnt.ToString ();
			l_aliensKilled.text = totalDeadEnemies.ToString ();
			// E.g. 30 kills from 40 shots gives 75; with no shots it shows 0 rather than dividing
			// by zero.
			int per = fireCnt > 0 ? (int)((float)totalDeadEnemies / fireCnt * 100f) : 0;
			l_percentHit.text = per + "%";
		} 
		else {
			l_message.text = "Fighter Down";
			yield return new WaitForSeconds (1.0f);
			l_message.text = string.Empty;
			// isGameOver stays false here, and FighterLaunch sets it false again when the new
			// fighter is in place.
			StartCoroutine(FighterLaunch());					 //replace fighter
		}
	}

	//----- fighter launch -----
	IEnumerator FighterLaunch() {

		fighterCnt --;
		fighterIcon [fighterCnt].SetActive(false);
		mCamera.transform.position = new Vector3 (0, 2.5f, -15);
		mCamera.transform.rotation = Quaternion.Euler (10, 0, 0);

		Vector3 endPos = Vector3.zero;
		float distance = Vector3.Distance (myShip.transform.position, endPos);
		float sum = 0;

		while (true) {
			// Stops after travelling the starting distance or once the ship reaches z = 0,
			// whichever comes first.
			if(sum >= distance || myShip.transform.position.z >= 0) break;
			myShip.transform.Translate(Vector3.forward * 9 * Time.deltaTime);
			sum += 9 * Time.deltaTime ;
			yield return null;
		}
		isGameOver = false;
	}

	//--------- Game Over Win ---------
	IEnumerator GameOverWin() {
		isGameBegun = false;

		totalDeadEnemies += deadEnemyCnt;
		// Tests the stage just finished, so stage 3, a bonus stage, reports "Stage closed."
		if (stage % 3 == 0 && stage > 0)
			l_message.text = "Stage closed.";
		else
			l_message.text = "Enemies cleared.";

		// level follows stage up to 9, the last index used for the enemy tables.
		stage ++; level = stage;					//update next stage
		if (level > 9) level = 9;
		// Gaps between enemy groups are 8 s for stages 1 to 3, 9 s for 4 to 6 and 10 s from 7.
		if (stage > 6)	waitUntilNext = 10f;
		else if (stage > 3)	waitUntilNext = 9f;
		else waitUntilNext = 8f;

		yield return new WaitForSeconds (2.4f);
		// Shows an interstitial through the ad binding between the stage message and the next
		// stage.
		Chartboost.CBBinding.showInterstitial (null);
		yield return new WaitForSeconds (0.6f);

		// Tests the new stage: winning stage 2 makes stage 3 a bonus stage, and winning it returns
		// to normal stage 4.
		if (stage % 3 == 0) {
			isBonusStage = true;
			background.renderer.material.mainTexture = bg2;
			stars.SetActive(false);
			StartCoroutine(DisplayStage("Bonus "));
			StartCoroutine(GetBonusReady());
		} else {
			isBonusStage = false;
			background.renderer.material.mainTexture = bg1;
			stars.SetActive(true);
			StartCoroutine(DisplayStage(string.Empty));
			GetReady();
		}
	}
	
	/// <summary>
	/// Shows "Stage N", or "Bonus Stage N", for 1.6 s.
	/// </summary>
	IEnumerator DisplayStage(string title) {
		l_message.text = title + "Stage " + stage;
		yield return new WaitForSeconds (1.6f);
		l_message.text = string.Empty;
	}

	//--------- ready -----
	void GetReady() {
		state = IN_BATTLE;
		deadEnemyCnt = 0;
		fighterIcons.SetActive (true);
		mCamera.transform.position = new Vector3 (0, 2.5f, -15);
		mCamera.transform.rotation = Quaternion.Euler (10, 0, 0);
		myShip.transform.position = Vector3.zero;

		// Level 1 gives 32 enemies, a stage-ending count of (int)21.12 = 21 and halves of 8.
		enemyCnt = enemys[level] * 2;
		stageEndingCnt = (int)(enemyCnt * 0.66f);	
		isStageEnding = false;
		halfCnt = enemys[level] / 2;
		isEnemyAllBuilt = false;
		isGameBegun = true;									// false: check in GameOverWin()
		// Int Range excludes the maximum, so mode is 0 to 3.
		mode = Random.Range(0, 4);

		if (mode == 0) {
			StartCoroutine(SetEnemyLine0());
		}
		else if (mode == 1) {
			StartCoroutine(SetEnemyLine1());
		}
		else if (mode == 2) {
			StartCoroutine(SetEnemyLine2());
		}
		else {
			StartCoroutine(SetEnemyLine3());
		}
	}

	//----- get ready for bonus -----
	IEnumerator GetBonusReady() {

		fighterIcons.SetActive (false);
		deadEnemyCnt = 0;
		isGameBegun = true;
		mCamera.transform.position = new Vector3 (0, 14f, -11f);
		mCamera.transform.rotation = Quaternion.Euler (36, 0, 0);
		myShip.transform.position = Vector3.zero;

		// Sets the counts for consistency only; bonus kills never add to deadEnemyCnt.
		enemyCnt = enemys[level] * 2;
		halfCnt = enemys[level] / 2;

		// Waves start at 0, 8, 19 and 37 s, and the stage ends at 58 s whatever was shot.
		StartCoroutine(StraightMove());
		yield return new WaitForSeconds (8f);
		StartCoroutine(RoundMove());
		yield return new WaitForSeconds (11f);
		StartCoroutine(ZigzagMove());
		yield return new WaitForSeconds (18f);
		StartCoroutine(SpiralMove());
		yield return new WaitForSeconds (21f);
		StartCoroutine(GameOverWin());
	}

	//----- remove the enemies left beyond gun line -----
	int CheckEnemies() {
		GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("BULLET2");
		foreach (GameObject enemyBullet in enemyBullets) {
			if(enemyBullet.transform.position.y < -30.0f)
				Destroy (enemyBullet);
		}

		GameObject [] enemys = GameObject.FindGameObjectsWithTag("ENEMY");
		GameObject [] aliens = GameObject.FindGameObjectsWithTag("ALIEN");
		GameObject [] movingEnemys = GameObject.FindGameObjectsWithTag("MovingEnemy");
		return enemys.Length + aliens.Length + movingEnemys.Length;
	}

	//-----Play again button -----
	void PressPlayAgain ()
	{
		// The last run's coroutines stop first, so its builders that still wait spawn nothing into
		// the new run; the notes they would have cleared are cleared here.
		StopAllCoroutines();
		isLeaderboardPressed = false;
		isEnemyClose = false;
		Chartboost.CBBinding.showInterstitial (null);
		resultUI.SetActive(false);
		// Restarts from stage 1, whose level index gives the first wave its size.
		stage = 1;
		level = 1;

		GameObject[] enemys = GameObject.FindGameObjectsWithTag("ENEMY");
		foreach (GameObject enemy in enemys)
			Destroy(enemy);
		GameObject[] aliens = GameObject.FindGameObjectsWithTag("ALIEN");
		foreach (GameObject alien in aliens)
			Destroy(alien);
		GameObject[] movingEnemys = GameObject.FindGameObjectsWithTag("MovingEnemy");
		foreach (GameObject movingEnemy in movingEnemys)
			Destroy(movingEnemy);
		for (int i = 0; i < 3; i ++) {
			fighterIcon[i].SetActive(true);
		}

		StartCoroutine(DisplayStage(string.Empty));
		score = 0;
		// Set to 3 because FighterLaunch takes one at once, leaving 2 spares as after Start.
		fighterCnt = 3;
		totalDeadEnemies = 0;
		fireCnt = 0;
		StartCoroutine(FighterLaunch());
		GetReady ();
	}

	void PressLeaderBoard() {
		StartCoroutine(ShowLeaderboard());		//Under Construction
	}

	// Tap More App button
	void PressMoreGames() {
		// Opens the ad binding's more-apps view.
		Chartboost.CBBinding.showMoreApps ();
	}

	/// <summary>
	/// Raises the flag OnGUI reads to show its notice for 2 s.
	/// </summary>
	IEnumerator ShowLeaderboard() {
		isLeaderboardPressed = true;
		yield return new WaitForSeconds (2);
		isLeaderboardPressed = false;
	}
}
