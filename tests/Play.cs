using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the host does, from a fresh start, and reads what it shows.
static class Play {
	public static StringWriter screen;

	public static void Start(bool android = false) {
		// A new run of the program starts with the scripts' static fields at their defaults.
		foreach (FieldInfo f in typeof(MainGame).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MonoBehaviour)))
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral))
			f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		Engine.output = screen = new StringWriter();
		Game.Boot(android);
		UnityEngine.Random.seed = 7;
	}

	public static MainGame StartGame() {
		Start();
		Do("click PressStart");
		return GameObject.Find("MainGame").GetComponent<MainGame>();
	}

	public static void Do(params string[] lines) {
		foreach (string line in lines) Game.Do(line);
	}

	public static bool Shown(string text) { return screen.ToString().Contains(text); }

	// Steps frames until the condition holds; fails after the given seconds.
	public static void Until(Func<bool> condition, float seconds) {
		for (int i = 0; !condition(); i++) {
			Assert.True(i < seconds * 60, "timed out");
			Engine.Step();
		}
	}

	public static GameObject Ship { get { return GameObject.FindGameObjectWithTag("MYSHIP"); } }

	public static GameObject[] Enemies() {
		return new[] { "ENEMY", "ALIEN", "MovingEnemy" }.SelectMany(GameObject.FindGameObjectsWithTag).ToArray();
	}

	// A shot of the ship's, or of an enemy's when enemyShot, put where the target is.
	public static Rigidbody Shoot(Vector3 at, bool enemyShot = false) {
		Rigidbody bullet = enemyShot ? ((GameObject)Resources.Load("Prefabs/enemy")).GetComponent<EnemyController>().bullet
			: Ship.GetComponent<MyShipController>().bullet;
		return (Rigidbody)UnityEngine.Object.Instantiate(bullet, at, Quaternion.identity);
	}

	// An enemy shot on the ship three times, each after the spare has flown in.
	public static void LoseAllFighters() {
		for (int i = 0; i < 3; i++) {
			Shoot(Ship.transform.position, enemyShot: true);
			Do("wait 3.5");
		}
	}

	// Waits for the whole wave, then shoots every enemy at once.
	public static void ClearWave() {
		Until(() => MainGame.isEnemyAllBuilt, 60);
		foreach (GameObject enemy in Enemies()) Shoot(enemy.transform.position);
	}

	public static object Get(MainGame game, string field) {
		return typeof(MainGame).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
	}

	public static void Set(MainGame game, string field, object value) {
		typeof(MainGame).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, value);
	}

	public static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
}
