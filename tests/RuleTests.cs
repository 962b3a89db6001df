/*
 * Checks scoring by enemy tag, how a cleared wave sets up the next stage, and that an unbeaten
 * best score is kept, each from a fresh start through Play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests {
	[Theory]
	[InlineData("ENEMY", 200)]
	[InlineData("ALIEN", 100)]
	[InlineData("MovingEnemy", 300)]
	public void HitsScoreByTheEnemysTag(string tag, int points) {
		Play.StartGame();
		Play.Until(() => Play.Enemies().Any(), 30);
		GameObject enemy = Play.Enemies().Last();
		// Retagging the last enemy makes its tag alone decide the points.
		enemy.tag = tag;
		int score = MainGame.score;
		Play.Shoot(enemy.transform.position);
		Play.Do("wait 0.6");
		Assert.Equal(score + points, MainGame.score);
	}

	[Theory]
	[InlineData(4, 40, 9f)]
	[InlineData(9, 48, 10f)]
	public void WavesGrowAndTheWaitsLengthenWithTheStage(int stage, int enemies, float wait) {
		MainGame game = Play.StartGame();
		// Setting the stage before the wave is cleared makes the next wave stage + 1, so 4 shows
		// Stage 5 with 40 enemies.
		Play.Set(game, "stage", stage);
		Play.ClearWave();
		Play.Do("wait 4");
		Assert.True(Play.Shown("lbl_message \"Stage " + (stage + 1) + "\""));
		Assert.Equal((enemies, wait), (MainGame.enemyCnt, (float)Play.Get(game, "waitUntilNext")));
	}

	[Fact]
	public void BestScoreStaysWhenNotBeaten() {
		Play.Start();
		PlayerPrefs.SetInt("BESTSCORE", 99999);
		Play.Do("click PressStart", "wait 1");
		Play.LoseAllFighters();
		Assert.Equal("99999", Play.Label("lbl_highScore"));
		Assert.Equal(99999, PlayerPrefs.GetInt("BESTSCORE"));
	}
}
