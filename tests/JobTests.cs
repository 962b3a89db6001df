/*
 * Plays the game by script, from the title screen or from a started stage, and checks what it
 * prints, where objects are and what the game counts. Each test restarts through Play, then
 * advances with the host's command strings (wait, hold, swipe, click) or by calling Engine.Step
 * itself, so at 1/60 s a frame every wait is a frame count. Results come from the printed screen
 * text, from positions and tags, from static fields of MainGame and Cover and from private fields
 * fetched by name. The engine and the game keep static state, so the tests depend on xUnit running
 * the facts of one class one after another.
 */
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
		// 9.6 s of title screen is 576 frames, stepped one by one so that the ship's drift and
		// every BULLET that lives even one frame are caught.
		for (int i = 0; i < 9.6f * 60; i++) {
			Engine.Step();
			Vector3 d = ship.transform.position - start;
			minX = MathF.Min(minX, d.x); maxX = MathF.Max(maxX, d.x); minY = MathF.Min(minY, d.y); maxY = MathF.Max(maxY, d.y);
			shots.UnionWith(GameObject.FindGameObjectsWithTag("BULLET"));
		}
		Assert.Contains("Chartboost init\n", Play.screen.ToString());
		Assert.True(Play.screen.ToString().IndexOf("showInterstitial") < Play.screen.ToString().IndexOf("cacheInterstitial"));
		// Rounded, the ship's loop must reach two units either side of its start on both axes and
		// end within 0.15 of where it began.
		Assert.Equal(new[] { -2f, 2f, -2f, 2f }, new[] { minX, maxX, minY, maxY }.Select(v => MathF.Round(v)));
		Assert.True(Vector3.Distance(start, ship.transform.position) < 0.15f);
		// Shots are counted by object, so each counts once however long it flies; the count must
		// be even, one shot per fire spot each volley.
		Assert.InRange(shots.Count, 36, 38);
		Assert.Equal(0, shots.Count % 2);
		// Positions snap to the nearest 0.5 in x and y and to whole units in z (x 2.8 gives 5.6,
		// rounded to 6, halved to 3), which must give eight slots: x -3, 0, 3, 6 by y 0.5 and 3.5,
		// all at z 20.
		var slots = GameObject.FindGameObjectsWithTag("ENEMY").Select(e => e.transform.position).Select(p => (MathF.Round(p.x * 2) / 2, MathF.Round(p.y * 2) / 2, MathF.Round(p.z))).OrderBy(s => s).ToArray();
		Assert.Equal(new[] { -3f, 0f, 3f, 6f }.SelectMany(x => new[] { (x, 0.5f, 20f), (x, 3.5f, 20f) }).OrderBy(s => s).ToArray(), slots);
	}

	[Fact]
	public void TitleButtonsStartTheGameShowTheLeaderboardNoteAndMoreApps() {
		Play.Start();
		// 1.9 s after the click the note still shows and nothing has gone; by 2.1 s it is gone, so
		// it lasts between the two.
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
		// The first back press goes to the showing ad and must not quit; the second one quits.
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
		// Two spare-fighter icons show; the third is off for the fighter in play.
		Assert.Equal(new[] { true, true, false }, game.fighterIcon.Select(i => i.activeSelf));
		Assert.Equal(Vector3.zero, Play.Ship.transform.position);
		var seen = new HashSet<GameObject>();
		// seen keeps every enemy that was ever live, so enemies already shot or gone still count
		// toward the 16 of each kind.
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
		// After 0.55 s (33 frames) the light must have toggled, and after 0.5 s more it must be
		// back as it was.
		Play.Do("wait 0.55");
		Assert.NotEqual(lit, light.enabled);
		Play.Do("wait 0.5");
		Assert.Equal(lit, light.enabled);
		Play.Do("hold RightArrow 0.3");
		Assert.True(ship.position.x > 1);
		float x = ship.position.x;
		// Dragging from x 300 to x 100 moves the ship left.
		Play.Do("swipe 300 400 100 400", "wait 0.1");
		Assert.True(ship.position.x < x);
		x = ship.position.x;
		// A tap after that swipe, elsewhere on the screen, does not move the ship.
		Play.Do("swipe 400 400 400 400");
		Assert.Equal(x, ship.position.x);
		// A click at x 470, near the right edge of the 480-wide screen, moves the ship right.
		Play.Do("click CheckDir1 470 400", "wait 0.1");
		Assert.True(ship.position.x > x);
		Play.Do("hold RightArrow 2");
		// After 2 s held right the ship sits near x 8 with the camera 4.5 behind it in x, to two
		// decimals; once the ship is back below 5, the camera returns to 0.
		Assert.InRange(ship.position.x, 7.9f, 8.1f);
		Assert.Equal(ship.position.x - 4.5f, camera.position.x, 2);
		Play.Do("hold LeftArrow 1", "wait 3");
		Assert.True(ship.position.x < 5);
		Assert.Equal(0, camera.position.x, 2);
	}

	[Fact]
	public void ShipFiresTwinShotsAndCountsEachVolley() {
		Play.StartGame();
		Play.Do("wait 0.1");
		// 0.1 s in, one volley is out as two BULLETs while fireCnt is still 0; two seconds later
		// it reads 4.
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("BULLET").Length);
		Assert.Equal(0, MainGame.fireCnt);
		Play.Do("wait 2");
		Assert.Equal(4, MainGame.fireCnt);
	}

	[Fact]
	public void ShotEnemyExplodesAndScores() {
		MainGame game = Play.StartGame();
		GameObject alien = null;
		Play.Until(() => (alien = GameObject.FindGameObjectWithTag("ALIEN")) != null, 30);
		int score = MainGame.score;
		Play.Shoot(alien.transform.position);
		Play.Do("wait 0.1");
		// == null holds here because a destroyed object equals null in this engine.
		Assert.True(alien == null);
		Assert.NotNull(GameObject.Find("Explosion03c(Clone)"));
		Play.Do("wait 0.5");
		Assert.Null(GameObject.Find("Explosion03c(Clone)"));
		// An ALIEN is worth 100.
		Assert.Equal(score + 100, MainGame.score);
		Assert.True(Play.Shown("GUI \"" + MainGame.score + "\""));
		// Hits 0.1 s apart each count, and each scores by its own tag.
		Play.Until(() => Play.Enemies().Length >= 3, 30);
		GameObject[] hit = Play.Enemies().Take(3).ToArray();
		// The expected total adds 100 per ALIEN and 200 for any other tag, so ALIEN, ENEMY, ENEMY
		// gives 500; kills come from the private deadEnemyCnt.
		int points = MainGame.score + hit.Sum(e => e.tag == "ALIEN" ? 100 : 200), kills = (int)Play.Get(game, "deadEnemyCnt") + 3;
		foreach (GameObject enemy in hit) {
			Play.Shoot(enemy.transform.position);
			Play.Do("wait 0.1");
		}
		Play.Do("wait 0.6");
		Assert.Equal((points, kills), (MainGame.score, (int)Play.Get(game, "deadEnemyCnt")));
		var marks = new HashSet<GameObject>();
		for (int i = 0; i < 10; i++) {
			Play.Until(() => Play.Enemies().Any(), 30);
			Play.Shoot(Play.Enemies()[0].transform.position);
			Play.Do("wait 0.6");
			marks.UnionWith(Engine.Live().Where(g => g.name.StartsWith("num_")));
		}
		// Marks are the num_ objects live 0.6 s after each of ten kills, counted by object; two to
		// eight of them are allowed.
		Assert.InRange(marks.Count, 2, 8);
	}

	[Fact]
	public void EnemiesCloseInFireDiveAndBreakTheDefenceLine() {
		MainGame game = Play.StartGame();
		Play.Until(() => MainGame.isEnemyAllBuilt, 60);
		GameObject alien = GameObject.FindGameObjectsWithTag("ALIEN").Last();
		var shots = new HashSet<GameObject>();
		// While the last alien closes from z 20 to below 18.1, at least one BULLET2 must have been
		// fired.
		Play.Until(() => { shots.UnionWith(GameObject.FindGameObjectsWithTag("BULLET2")); return alien.transform.position.z < 18.1f; }, 8);
		Play.Until(() => GameObject.FindGameObjectWithTag("MovingEnemy") != null, 30);
		Assert.NotEmpty(shots);
		// The diver, out of the ship's way and back at z = 22, has its own tag again.
		GameObject diver = GameObject.FindGameObjectWithTag("MovingEnemy");
		// Half a second of DownArrow, and then the diver is awaited past z 21.
		Play.Do("hold DownArrow 0.5");
		Play.Until(() => diver.transform.position.z > 21, 5);
		Assert.Equal(diver.name == "alien(Clone)" ? "ALIEN" : "ENEMY", diver.tag);
		// Adding 3 - z sets z to exactly 3, which must bring the warning; a further -5 puts it at
		// -2, which must end the game within 3 s although a fighter is left.
		alien.transform.position += new Vector3(0, 0, 3 - alien.transform.position.z);
		Play.Do("wait 0.1");
		Assert.True(Play.Shown("GUI \"Emergency!! Aliens close to the Defence line\""));
		Assert.True((int)Play.Get(game, "fighterCnt") > 0);
		alien.transform.position += new Vector3(0, 0, -5);
		Play.Do("wait 3");
		Assert.True(Play.Shown("lbl_message \"Defence Broken\""));
		Assert.True(MainGame.isGameOver);
		Assert.True(GameObject.Find("lbl_score") != null);
	}

	[Fact]
	public void LosingFightersLaunchesSparesUntilTheThirdLossEndsTheGame() {
		MainGame game = Play.StartGame();
		Play.Do("wait 2");
		// A BULLET2 on the ship parks it at z -17 and shows Fighter Down; within 3.5 s a spare is
		// back near the origin and one more icon is off.
		Play.Shoot(Play.Ship.transform.position, enemyShot: true);
		Play.Do("wait 0.1");
		Assert.Equal(-17, Play.Ship.transform.position.z);
		Assert.NotNull(GameObject.Find("Explosion03c(Clone)"));
		Assert.Equal("Fighter Down", Play.Label("lbl_message"));
		Play.Do("wait 3.5");
		Assert.True(Vector3.Distance(Vector3.zero, Play.Ship.transform.position) < 0.2f);
		Assert.Equal(new[] { true, false, false }, game.fighterIcon.Select(i => i.activeSelf));
		Play.Shoot(Play.Ship.transform.position, enemyShot: true);
		Play.Do("wait 3.5");
		Assert.False(game.fighterIcon[0].activeSelf);
		Assert.False(MainGame.isGameOver);
		// On the third loss the game is over and the result panel shows within 1 s.
		Play.Shoot(Play.Ship.transform.position, enemyShot: true);
		Play.Do("wait 1");
		Assert.True(MainGame.isGameOver);
		Assert.True(game.resultUI.activeSelf);
	}

	[Fact]
	public void ResultPanelShowsScoreBestShotsKillsAndHitPercent() {
		MainGame game = Play.StartGame();
		Play.Do("wait 3");
		GameObject alien = null;
		Play.Until(() => (alien = GameObject.FindGameObjectWithTag("ALIEN")) != null, 30);
		Play.Shoot(alien.transform.position);
		Play.Do("wait 1");
		Play.LoseAllFighters();
		// The hit percent uses integer division: 3 kills from 40 shots gives 300 / 40 = 7, shown
		// as 7%. These labels can be found only because the shown panel makes them live.
		int kills = int.Parse(Play.Label("lbl_aliensKilled"));
		Assert.True(kills > 0);
		Assert.Equal((MainGame.score.ToString(), MainGame.score.ToString(), MainGame.fireCnt.ToString(), kills * 100 / MainGame.fireCnt + "%"),
			(Play.Label("lbl_score"), Play.Label("lbl_highScore"), Play.Label("lbl_shotsTaken"), Play.Label("lbl_percentHit")));
		Assert.Equal(MainGame.score, PlayerPrefs.GetInt("BESTSCORE"));
	}

	[Fact]
	public void ClearedStageShowsAnAdAndTheNextStage() {
		Play.StartGame();
		// The first group, shot down before the next one is built, does not clear the stage.
		Play.Do("wait 5");
		foreach (GameObject enemy in Play.Enemies()) Play.Shoot(enemy.transform.position);
		Play.Do("wait 1");
		Assert.False(Play.Shown("Enemies cleared."));
		Play.ClearWave();
		Play.Do("wait 1");
		Assert.True(Play.Shown("lbl_message \"Enemies cleared.\""));
		Play.Do("wait 2");
		// Splitting by a text gives one more part than there are matches, so this asks for exactly
		// two interstitials in the whole output.
		Assert.Equal(2, Play.screen.ToString().Split("Chartboost showInterstitial").Length - 1);
		Play.Do("wait 1");
		Assert.True(Play.Shown("lbl_message \"Stage 2\""));
		Assert.NotEmpty(Play.Enemies());
		Assert.False(MainGame.isBonusStage);
	}

	[Fact]
	public void BonusStageFliesFourWavesAndEndsOnATimer() {
		MainGame game = Play.StartGame();
		// Setting the private stage to 2 makes the cleared wave lead to stage 3, the bonus stage.
		Play.Set(game, "stage", 2);
		Play.ClearWave();
		Play.Do("wait 4");
		Renderer background = GameObject.Find("background").GetComponent<Renderer>();
		Assert.Equal("space-03", background.material.mainTexture.name);
		Assert.False(game.stars.activeSelf);
		Assert.True(Play.Shown("lbl_message \"Bonus Stage 3\""));
		int score = MainGame.score, shots = MainGame.fireCnt;
		var waves = new HashSet<string>();
		bool enemyFire = false;
		Play.Do("hold RightArrow 1", "wait 0.1");
		// A second held right must leave the ship exactly at x 5.
		Assert.Equal(5, Play.Ship.transform.position.x);
		Play.Until(() => {
			waves.UnionWith(Play.Enemies().Select(e => e.name));
			enemyFire |= GameObject.FindGameObjectWithTag("BULLET2") != null;
			return waves.Count == 2;
		}, 20);
		Play.Shoot(Play.Enemies()[0].transform.position);
		Play.Do("wait 0.6");
		Assert.True(MainGame.score > score);
		// Bonus kills score in steps of 400.
		Assert.Equal(0, (MainGame.score - score) % 400);
		Play.Until(() => Play.Shown("Stage closed."), 50);
		// Through the whole bonus stage no enemy fired and the ship fired nothing.
		Assert.False(enemyFire);
		Assert.Equal(shots, MainGame.fireCnt);
		Play.Do("wait 3.1");
		Assert.True(Play.Shown("lbl_message \"Stage 4\""));
		Assert.Equal("bg_black", background.material.mainTexture.name);
		Assert.True(game.stars.activeSelf);
	}

	[Fact]
	public void ResultButtonsPlayAgainAndEscapeGoesBackToTheTitle() {
		MainGame game = Play.StartGame();
		Play.Do("wait 1");
		Play.LoseAllFighters();
		Play.Do("click PressLeaderBoard", "click PressMoreGames", "click PressPlayAgain", "wait 2");
		Assert.True(Play.Shown("GUI \"Under Construction\"") && Play.Shown("Chartboost showMoreApps"));
		// Stage 1 must appear twice: once for the first game and once for the replay.
		Assert.Equal(2, Play.screen.ToString().Split("lbl_message \"Stage 1\"").Length - 1);
		Assert.False(game.resultUI.activeSelf);
		Assert.Equal((1, 2, 0), ((int)Play.Get(game, "stage"), (int)Play.Get(game, "fighterCnt"), MainGame.score));
		Assert.Equal(new[] { true, true, false }, game.fighterIcon.Select(i => i.activeSelf));
		// The last run's builders, still waiting when it ended, add nothing to the new wave.
		var seen = new HashSet<GameObject>();
		// 27 s is 1620 frames, and Step runs after each union; 32 distinct enemies means exactly
		// one wave of 16 and 16.
		for (int i = 0; i < 27 * 60; i++, Engine.Step()) seen.UnionWith(Play.Enemies());
		Assert.Equal(32, seen.Count);
		Play.Do("hold Escape 0.1");
		Assert.Equal("Cover", Application.loadedLevelName);
		// A game started from the title again begins with no score and no shots.
		Assert.True(MainGame.score > 0 && MainGame.fireCnt > 0);
		Play.Do("click PressStart", "wait 0.1");
		Assert.Equal((0, 0), (MainGame.score, MainGame.fireCnt));
	}

	[Fact]
	public void SceneryOrbitsScrollsAndClearsMissedShots() {
		Play.StartGame();
		Transform earth = GameObject.Find("Earth").transform, mars = GameObject.Find("Mars").transform, star = GameObject.Find("starField2").transform;
		Vector3 earthAt = earth.position, marsAt = mars.position;
		Renderer blinking = GameObject.Find("starField1").GetComponent<Renderer>();
		// Placed at y -54.95, starField2 must be near y 28 after three frames.
		star.position = new Vector3(0, -54.95f, 55);
		Play.Do("wait 0.05");
		Assert.Equal(28, star.position.y, 0);
		bool lit = blinking.enabled;
		float y = star.position.y;
		Play.Do("wait 0.11");
		Assert.NotEqual(lit, blinking.enabled);
		// The expected drop, 7 * 4 / 60 ≈ 0.47, is seven frames at four units a second.
		Assert.Equal(y - 7 * 4 / 60f, star.position.y, 2);
		foreach (var (planet, at) in new[] { (earth, earthAt), (mars, marsAt) }) {
			// Each planet keeps its distance from the origin to two decimals while moving more
			// than a unit and turning.
			Assert.Equal(at.magnitude, planet.position.magnitude, 2);
			Assert.True(Vector3.Distance(at, planet.position) > 1);
			Assert.NotEqual(Quaternion.identity, planet.rotation);
		}
		// Far off at x and y 30, the shot flying +z overlaps the background's box after about nine
		// frames (z past 57.4) and the enemy shot flying -z overlaps the wall's after about
		// fifteen (z below -22.5); both must be gone by 0.5 s.
		Rigidbody shot = Play.Shoot(new Vector3(30, 30, 50)), enemyShot = Play.Shoot(new Vector3(30, 30, -15), enemyShot: true);
		shot.velocity = Vector3.forward * 50;
		enemyShot.velocity = Vector3.back * 32;
		Play.Do("wait 0.5");
		Assert.True(shot == null && enemyShot == null);
	}
}
