// The host: does what the Unity engine does when it loads the game. It builds the two scenes and
// the prefabs that the scripts ask for (blank boxes where the art would be), reads typed commands,
// one a line, feeds them in as input and steps the frames.
using System;
using System.Linq;
using UnityEngine;

public static class Game {
	static Rigidbody shot, enemyShot;
	static GameObject explosion;
	static Texture2D bgBlack;

	public static void Main(string[] args) {
		// Passing android as any argument makes Application.platform report Android; otherwise the
		// game runs as the Linux player.
		Boot(args.Contains("android"));
		string line;
		// Reading stops at end of input or once the game calls Application.Quit, which sets
		// Engine.quit.
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Do(line);
	}

	// Starts the game anew on the title screen.
	public static void Boot(bool android) {
		// Reset must come first: it empties the object list and the resources, and every
		// GameObject constructed below registers itself in that list.
		Engine.Reset();
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		// Prefabs are made assets so they sit outside the scene: they run no scripts, join no
		// collisions and survive LoadLevel, which kills only listed objects; scripts copy them
		// with Instantiate. The two shots are not registered as resources but handed to the
		// scripts below, and their tags tell them apart: BULLET for the ship's, BULLET2 for the
		// enemies'.
		shot = Asset(Box("shot", Vector3.zero, new Vector3(0.3f, 0.3f, 1.2f), "BULLET")).AddComponent<Rigidbody>();
		enemyShot = Asset(Box("enemyShot", Vector3.zero, new Vector3(0.3f, 0.3f, 1), "BULLET2")).AddComponent<Rigidbody>();
		explosion = Asset(new GameObject("Explosion03c"));
		Engine.resources["Prefabs/Explosion03c"] = explosion;
		Engine.resources["Prefabs/enemy"] = Enemy("enemy", "ENEMY");
		Engine.resources["Prefabs/alien"] = Enemy("alien", "ALIEN");
		// One score-mark prefab per point value, from Prefabs/num_100 up to Prefabs/num_400.
		foreach (int points in new[] { 100, 200, 300, 400 })
			Engine.resources["Prefabs/num_" + points] = Asset(new GameObject("num_" + points));
		Engine.resources["Textures/bg_black"] = bgBlack = new Texture2D(1, 1) { name = "bg_black" };
		Engine.resources["Textures/space-03"] = new Texture2D(1, 1) { name = "space-03" };
		// Each scene is a builder that Engine.LoadLevel runs after killing the previous scene's
		// objects, so both must be registered before the first LoadLevel.
		Engine.scenes["Cover"] = CoverScene;
		Engine.scenes["MainGame"] = MainGameScene;
		Engine.LoadLevel("Cover");
	}

	// One typed command: wait S, hold KEY S, swipe X1 Y1 X2 Y2, click NAME [X Y], look.
	public static void Do(string line) {
		// Empty entries are dropped, so runs of spaces do no harm and a blank line does nothing; a
		// missing or non-numeric argument throws from the index or from float.Parse.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0]) {
			case "wait":
				Wait(float.Parse(w[1]));
				break;
			case "hold":
				// The key must be spelled exactly as in KeyCode, for example RightArrow.
				var key = Enum.Parse<KeyCode>(w[1]);
				Engine.keys.Add(key);
				Wait(float.Parse(w[2]));
				Engine.keys.Remove(key);
				// The extra frame after release lets Input.GetKeyUp find the key in keysBefore but
				// not in keys; without it the release would show only on the next command's first
				// frame. For hold Escape 0.1 that is 6 frames held plus 1.
				Frames(1);
				break;
			case "swipe":
				var from = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
				var to = new Vector2(float.Parse(w[3]), float.Parse(w[4]));
				// A swipe takes six frames: one Began at the start point, four Moved at the end
				// point and one Ended there; the list is then emptied so touchCount reads 0
				// afterwards.
				Touch(TouchPhase.Began, from, 1);
				Touch(TouchPhase.Moved, to, 4);
				Touch(TouchPhase.Ended, to, 1);
				Engine.touches.Clear();
				break;
			case "click":
				// Without X and Y the mouse position stays where an earlier click left it.
				if (w.Length > 3) Input.mousePosition = new Vector3(float.Parse(w[2]), float.Parse(w[3]), 0);
				// The live objects are copied to a list first because a handler may create or
				// destroy objects while the loop runs.
				foreach (GameObject g in Engine.Live().ToList()) g.SendMessage(w[1]);
				Frames(1);
				break;
			case "look":
				Debug.Log("camera " + Camera.main.transform.position);
				foreach (GameObject g in Engine.Live())
					Engine.output.WriteLine("         {0} [{1}] {2}", g.name, g.tag, g.transform.position);
				break;
			default:
				Engine.output.WriteLine("unknown command: " + line);
				break;
		}
	}

	/// <summary>
	/// Seconds become whole frames by rounding: wait 0.55 gives 33 frames, wait 0.11 gives
	/// Math.Round(6.6) = 7, and an exact half rounds to even.
	/// </summary>
	static void Wait(float seconds) { Frames((int)Math.Round(seconds / Engine.step)); }

	static void Frames(int count) {
		// Stops early once the game has quit.
		for (int i = 0; i < count && !Engine.quit; i++) Engine.Step();
	}

	static void Touch(TouchPhase phase, Vector2 position, int frames) {
		// Only one finger: the list is replaced, not added to.
		Engine.touches.Clear();
		Engine.touches.Add(new Touch { phase = phase, position = position });
		Frames(frames);
	}

	/// <summary>
	/// The parent is set before the local position, so the position is relative to the parent; a
	/// child at (0, 0, -1) sits one unit behind it in z.
	/// </summary>
	static GameObject Obj(string name, Vector3 position, GameObject parent = null, string tag = "Untagged") {
		var g = new GameObject(name) { tag = tag };
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.localPosition = position;
		return g;
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, string tag) {
		GameObject g = Obj(name, position, null, tag);
		// The size is the full extent on each axis; the engine's overlap test compares centre
		// distances with half the summed sizes.
		g.AddComponent<BoxCollider>().size = size;
		return g;
	}

	static GameObject Asset(GameObject g) {
		// Takes the object and all of its children out of the live list.
		Engine.MakeAsset(g);
		return g;
	}

	static GameObject Enemy(string name, string tag) {
		GameObject g = Box(name, Vector3.zero, new Vector3(2, 1.5f, 1.5f), tag);
		g.AddComponent<AudioSource>();
		EnemyController e = g.AddComponent<EnemyController>();
		// The fire spot is a child one unit toward lower z, the side the ship is on, and becomes
		// part of the asset with its parent.
		e.fireSpot = Obj("fireSpot", new Vector3(0, 0, -1), g).transform;
		e.bullet = enemyShot;
		return Asset(g);
	}

	// The scenery both scenes share: camera, background and the wall behind the ship.
	static void Stage() {
		// Tagged MainCamera so Camera.main finds it.
		Obj("Main Camera", new Vector3(0, 2.5f, -15), null, "MainCamera").AddComponent<Camera>();
		// Both boxes are 400 by 400, at z 60 and z -25, so a shot flying off in either z direction
		// reaches one of their colliders.
		GameObject background = Box("background", new Vector3(0, 0, 60), new Vector3(400, 400, 4), "Untagged");
		background.AddComponent<bgController>();
		background.AddComponent<Renderer>().material.mainTexture = bgBlack;
		Box("wall", new Vector3(0, 0, -25), new Vector3(400, 400, 4), "Untagged").AddComponent<wallController>();
	}

	static void CoverScene() {
		Stage();
		// The title ship has no collider; it only carries the two fire spots handed to the cover.
		GameObject ship = Obj("myShip", new Vector3(0, -3, 0), null, "MYSHIP");
		Cover cover = Obj("Cover", Vector3.zero).AddComponent<Cover>();
		cover.myShip = ship;
		cover.fireSpot1 = Obj("fireSpot1", new Vector3(-0.6f, 0, 1), ship).transform;
		cover.fireSpot2 = Obj("fireSpot2", new Vector3(0.6f, 0, 1), ship).transform;
		cover.bullet = shot;
	}

	static void MainGameScene() {
		Stage();
		GameObject ship = Box("myShip", Vector3.zero, new Vector3(1.6f, 1, 1.5f), "MYSHIP");
		ship.AddComponent<AudioSource>();
		MyShipController control = ship.AddComponent<MyShipController>();
		control.fireSpot1 = Obj("fireSpot1", new Vector3(-0.6f, 0, 1), ship).transform;
		control.fireSpot2 = Obj("fireSpot2", new Vector3(0.6f, 0, 1), ship).transform;
		control.lightL = Obj("lightL", new Vector3(-0.8f, 0, 0), ship);
		control.lightL.AddComponent<Renderer>();
		control.lightR = Obj("lightR", new Vector3(0.8f, 0, 0), ship);
		control.lightR.AddComponent<Renderer>();
		control.bullet = shot;
		control.flame = explosion;
		control.explosion = new AudioClip();
		control.shoot = new AudioClip();

		Obj("Earth", new Vector3(40, -10, 90)).AddComponent<EarthController>();
		Obj("Mars", new Vector3(-30, 8, 80)).AddComponent<MarsController>();
		GameObject stars = Obj("stars", Vector3.zero);
		GameObject starField = Obj("starField1", new Vector3(0, 0, 55), stars);
		starField.AddComponent<StarController>();
		starField.AddComponent<Renderer>();
		Obj("starField2", new Vector3(0, -30, 55), stars).AddComponent<StarController2>();

		GameObject message = Obj("lbl_message", Vector3.zero);
		message.AddComponent<UILabel>();
		GameObject icons = Obj("fighterIcons", Vector3.zero);
		GameObject resultUI = Obj("resultUI", Vector3.zero);
		foreach (string label in new[] { "lbl_score", "lbl_highScore", "lbl_shotsTaken", "lbl_aliensKilled", "lbl_percentHit" })
			Obj(label, Vector3.zero, resultUI).AddComponent<UILabel>();
		// Deactivating the panel after its labels exist hides them too, because activeInHierarchy
		// checks the parents: GameObject.Find cannot see lbl_score until the panel is shown.
		resultUI.SetActive(false);

		GameObject main = Obj("MainGame", Vector3.zero);
		main.AddComponent<AudioSource>();
		MainGame game = main.AddComponent<MainGame>();
		game.myShipExplodes = new AudioClip();
		game.enemyExplodes = new AudioClip();
		// Built like enemy and alien but handed to MainGame directly instead of being registered
		// by path.
		game.bEnemy = Enemy("bEnemy", "ENEMY");
		game.cEnemy = Enemy("cEnemy", "ENEMY");
		game.flame = explosion;
		// The icons sit one unit apart in x under fighterIcons.
		for (int i = 0; i < 3; i++)
			game.fighterIcon[i] = Obj("fighterIcon" + i, new Vector3(i, 0, 0), icons);
		game.fighterIcons = icons;
		game.lbl_message = message;
		game.myShip = ship;
		game.resultUI = resultUI;
		game.stars = stars;
	}
}
