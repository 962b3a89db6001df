using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of shared/JOBS.md, run from the start as the host runs it.
public class JobTests {
	[Fact]
	public void TitleScreenShowsAdsLoopsTheShipAndFormsTheEnemies() {
		Play.Start();
		GameObject ship = GameObject.Find("myShip");
		Vector3 start = ship.transform.position;
		var shots = new HashSet<GameObject>();
		float minX = 0, maxX = 0, minY = 0, maxY = 0;
		for (int i = 0; i < 9.6f * 60; i++) {
			Engine.Step();
			Vector3 d = ship.transform.position - start;
			minX = MathF.Min(minX, d.x); maxX = MathF.Max(maxX, d.x); minY = MathF.Min(minY, d.y); maxY = MathF.Max(maxY, d.y);
			shots.UnionWith(GameObject.FindGameObjectsWithTag("BULLET"));
		}
		Assert.Contains("Chartboost init\n", Play.screen.ToString());
		Assert.True(Play.screen.ToString().IndexOf("showInterstitial") < Play.screen.ToString().IndexOf("cacheInterstitial"));
		Assert.Equal(new[] { -2f, 2f, -2f, 2f }, new[] { minX, maxX, minY, maxY }.Select(v => MathF.Round(v)));
		Assert.True(Vector3.Distance(start, ship.transform.position) < 0.15f);
		Assert.InRange(shots.Count, 36, 38);
		Assert.Equal(0, shots.Count % 2);
		var slots = GameObject.FindGameObjectsWithTag("ENEMY").Select(e => e.transform.position).Select(p => (MathF.Round(p.x * 2) / 2, MathF.Round(p.y * 2) / 2, MathF.Round(p.z))).OrderBy(s => s).ToArray();
		Assert.Equal(new[] { -3f, 0f, 3f, 6f }.SelectMany(x => new[] { (x, 0.5f, 20f), (x, 3.5f, 20f) }).OrderBy(s => s).ToArray(), slots);
	}

	[Fact]
	public void TitleButtonsStartTheGameShowTheLeaderboardNoteAndMoreApps() {
		Play.Start();
		Play.Do("click PressLeaderBoard", "wait 1.9");
		Assert.True(Play.Shown("GUI \"Under Construction\"") && !Play.Shown("gone"));
		Play.Do("wait 0.2");
		Assert.True(Play.Shown("GUI \"Under Construction\" gone"));
		Play.Do("click PressMoreGames");
		Assert.True(Play.Shown("Chartboost showMoreApps"));
		Play.Do("click PressStart");
		Assert.Equal("MainGame", Application.loadedLevelName);
		Assert.False(Cover.isCoverOn);
	}

	[Fact]
	public void BackKeyOnAndroidClosesTheAdFirstThenQuits() {
		Play.Start(android: true);
		Play.Do("wait 0.5", "hold Escape 0.1");
		Assert.True(Play.Shown("ad closed"));
		Assert.False(Engine.quit);
		Play.Do("hold Escape 0.1");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void StageStartsWithOneFighterOutAndAFullWaveInRows() {
		MainGame game = Play.StartGame();
		Play.Do("wait 0.1");
		Assert.True(Play.Shown("lbl_message \"Stage 1\""));
		Assert.Equal(new[] { true, true, false }, game.fighterIcon.Select(i => i.activeSelf));
		Assert.Equal(Vector3.zero, Play.Ship.transform.position);
		var seen = new HashSet<GameObject>();
		Play.Until(() => { seen.UnionWith(Play.Enemies()); return MainGame.isEnemyAllBuilt; }, 60);
		Assert.Equal(16, seen.Count(e => e.name == "enemy(Clone)"));
		Assert.Equal(16, seen.Count(e => e.name == "alien(Clone)"));
		foreach (GameObject e in GameObject.FindGameObjectsWithTag("ALIEN"))
			Assert.Equal((20f, 0f, 0f), (MathF.Round(e.transform.position.z), MathF.Round(e.transform.position.x * 10) % 30, MathF.Round(e.transform.position.y * 10) % 30));
		Assert.Equal("", Play.Label("lbl_message"));
	}

	[Fact]
	public void ShipMovesByKeysSwipesAndClicksAndTheCameraFollows() {
		MainGame game = Play.StartGame();
		Transform ship = Play.Ship.transform, camera = Camera.main.transform;
		Renderer light = GameObject.Find("lightL").GetComponent<Renderer>();
		bool lit = light.enabled;
		Play.Do("wait 0.55");
		Assert.NotEqual(lit, light.enabled);
		Play.Do("wait 0.5");
		Assert.Equal(lit, light.enabled);
		Play.Do("hold RightArrow 0.1");
		Assert.True(ship.position.x > 1);
		float x = ship.position.x;
		Play.Do("swipe 300 400 100 400");
		Assert.True(ship.position.x < x);
		x = ship.position.x;
		Play.Do("click CheckDir1 470 400", "wait 0.1");
		Assert.True(ship.position.x > x);
		Play.Do("hold RightArrow 2");
		Assert.InRange(ship.position.x, 7.9f, 8.1f);
		Assert.Equal(ship.position.x - 4.5f, camera.position.x, 2);
		Play.Do("hold LeftArrow 0.5", "wait 3");
		Assert.True(ship.position.x < 5);
		Assert.Equal(0, camera.position.x, 2);
	}

	[Fact]
	public void ShipFiresTwinShotsAndCountsEachVolley() {
		Play.StartGame();
		Play.Do("wait 0.1");
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("BULLET").Length);
		Assert.Equal(0, MainGame.fireCnt);
		Play.Do("wait 2");
		Assert.Equal(4, MainGame.fireCnt);
	}

	[Fact]
	public void ShotEnemyExplodesAndScores() {
		Play.StartGame();
		GameObject alien = null;
		Play.Until(() => (alien = GameObject.FindGameObjectWithTag("ALIEN")) != null, 30);
		int score = MainGame.score;
		Play.Shoot(alien.transform.position);
		Play.Do("wait 0.1");
		Assert.True(alien == null);
		Assert.NotNull(GameObject.Find("Explosion03c(Clone)"));
		Play.Do("wait 0.5");
		Assert.Null(GameObject.Find("Explosion03c(Clone)"));
		Assert.Equal(score + 100, MainGame.score);
		Assert.True(Play.Shown("GUI \"" + MainGame.score + "\""));
		var marks = new HashSet<GameObject>();
		for (int i = 0; i < 10; i++) {
			Play.Until(() => Play.Enemies().Any(), 30);
			Play.Shoot(Play.Enemies()[0].transform.position);
			Play.Do("wait 0.6");
			marks.UnionWith(Engine.Live().Where(g => g.name.StartsWith("num_")));
		}
		Assert.InRange(marks.Count, 2, 8);
	}
}
