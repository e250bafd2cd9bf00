/*
 * Runs whole stage scenes through the test host to check the game's flow: pausing and restarting,
 * checkpoints and respawn positions, the game-over menu and its two choices, the end scene, goals
 * that load the next stage, and falling off the stage. Each test starts from Scenes.Fresh, builds
 * or enters a stage, then feeds input, triggers and simulated time through Host. It then reads
 * shared static state such as GameManager.isPause, PlayerController.gameState and PlayerPrefs.
 * Stage, Checkpoint and Kill are the shared setups that the restart, respawn and game-over tests
 * build on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

// Pause and restart, checkpoints, game over and end, stage clear, falling.
public class StageFlowTests
{
    // Stage1 as Scenes builds it, with the pause menu's restart button and the player placed at (x, y).
    static Scenes.Stage Stage(float x = 0, float y = -3.6f)
    {
        // Registering a builder, rather than building once, means every reload of Stage1 (restart,
        // retry, Host.LoadScene) runs this lambda again, so each reload starts the player at (x,
        // y) unless a saved checkpoint moves it.
        Host.RegisterScene("Stage1", () =>
        {
            Scenes.BuildStage().player.transform.position = new Vector3(x, y, 0);
            // Tests find this button later with FindAnyObjectByType, so it must be rebuilt in
            // every Stage1 load.
            new GameObject("PauseRestart").AddComponent<PauseRestart>();
        });
        Scenes.Enter("Stage1");
        // Tests keep this reference and later compare Scenes.Last against it to tell when a reload
        // has replaced the stage.
        return Scenes.Last;
    }

    /// <summary>
    /// Places a checkpoint, has toucher enter it and lets one frame pass, so a Destroy issued by
    /// the trigger has taken effect; the returned object then compares equal to null exactly when
    /// the checkpoint was taken.
    /// </summary>
    static GameObject Checkpoint(GameObject toucher, float x)
    {
        var point = new GameObject("RespawnPoint");
        // Its y and z differ from the player's, yet the saved respawn point comes back as (12,
        // -3.6, 0), so only x is taken from the checkpoint.
        point.transform.position = new Vector3(x, 2, 5);
        point.AddComponent<RespawnPointTrigger>();
        Host.Trigger(toucher, point);
        Host.Frame();
        return point;
    }

    // HP run down to 0, then the first contact of an enemy of that type finishes the player.
    static void Kill(Scenes.Stage s, string type = "Hm")
    {
        // The enemy touched after HP is run down supplies the type that the end scene later reads
        // back from nearEnemy.
        for (int i = 0; i < 3; i++) s.hp.hpzero();
        Host.Trigger(s.player, Scenes.Enemy(type, 1).gameObject);
    }

    /// <summary>
    /// Vector3.ToString rounds to two decimals, so positions are compared as strings like "(12.00,
    /// -3.60, 0.00)" without float noise.
    /// </summary>
    static string Where(GameObject go) => go.transform.position.ToString();
    static string Active => SceneManager.GetActiveScene().name;

    [Fact]
    public void EscPausesAndRestartResumesResetsHitsAndArrowsAndReloadsAtTheCheckpoint()
    {
        Scenes.Fresh();
        // A saved count of 5 makes the later "99" label prove that the reload refilled the arrows
        // instead of keeping the saved value.
        PlayerPrefs.SetInt("PlayerAmmo", 5);
        var s = Stage();
        Checkpoint(s.player, 12);
        var enemy = Scenes.Enemy("Im", 1).gameObject;
        // Two hits from the same enemy; after the restart a single further hit must leave the
        // player standing, proving the hit count was reset.
        Host.Trigger(s.player, enemy);
        Host.Trigger(s.player, enemy);
        Scenes.Tap(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(GameManager.isPause && s.pauseUI.activeSelf);

        Object.FindAnyObjectByType<PauseRestart>().LoadCurrentScene();
        // RunUntil gives the reload up to one second of simulated time, and the following frame
        // lets the new scene's start-up run before it is read.
        Assert.True(Host.RunUntil(() => Scenes.Last != s, 1));
        Host.Frame();
        var r = Scenes.Last;
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameManager.isPause || r.pauseUI.activeSelf);
        Assert.Equal("(12.00, -3.60, 0.00)", Where(r.player));
        Assert.Equal("99", r.shellLabel.text);
        Host.Trigger(r.player, Scenes.Enemy("Im", 1).gameObject); // a third hit would put the player down
        Assert.False(r.controller.isDown);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EscResumesAndDoesNothingDuringGameOver()
    {
        Scenes.Fresh();
        var s = Stage();
        Scenes.Tap(KeyCode.Escape);
        // The second Escape toggles the pause back off and restores the time scale.
        Scenes.Tap(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameManager.isPause || s.pauseUI.activeSelf);
        Kill(s);
        // Once the player is down, Escape neither pauses nor shows the pause menu.
        Scenes.Tap(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameManager.isPause || s.pauseUI.activeSelf);
    }

    [Fact]
    public void RestartButtonGrowsUnderThePointerAndShrinksBack()
    {
        Scenes.Fresh();
        Stage();
        var restart = Object.FindAnyObjectByType<PauseRestart>();
        restart.GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData());
        // Hovering scales the button by 1.3 and plays the Select sound once; leaving restores
        // scale 1.
        Assert.Equal(1.3f, restart.transform.localScale.x, 3);
        Assert.Equal(1, Scenes.Sound("Select").playCount);
        restart.GetComponent<IPointerExitHandler>().OnPointerExit(new PointerEventData());
        Assert.Equal(1f, restart.transform.localScale.x, 3);
    }

    [Fact]
    public void CheckpointSavesItsXAndGoesAndOnlyTheNextLoadPlacesThePlayerThere()
    {
        Scenes.Fresh();
        var s = Stage();
        // Null here means the player's touch destroyed the checkpoint after saving its x.
        Assert.True(Checkpoint(s.player, 12) == null);
        Assert.Equal("(12.00, -3.60, 0.00)", RespawnManager.Instance.GetRespawnPoint().ToString());
        Host.LoadScene("Stage1");
        Assert.Equal("(12.00, -3.60, 0.00)", Where(Scenes.Last.player));
        // A second load starts at the scene position again, so the saved point is used by one load
        // only.
        Host.LoadScene("Stage1");
        Assert.Equal("(0.00, -3.60, 0.00)", Where(Scenes.Last.player));
    }

    // x 0 counts as no checkpoint, and only the player takes one: the scene's position stays.
    [Theory]
    [InlineData(true, 0f)]
    [InlineData(false, 12f)]
    public void CheckpointAtXZeroOrTouchedByAnEnemyKeepsTheScenePosition(bool byPlayer, float x)
    {
        Scenes.Fresh();
        var s = Stage(3, -2);
        var point = Checkpoint(byPlayer ? s.player : Scenes.Enemy("Im", 5).gameObject, x);
        // At x 0 the player still removes the checkpoint but nothing is saved; the enemy's touch
        // leaves it in place.
        Assert.Equal(byPlayer, point == null);
        Host.LoadScene("Stage1");
        Assert.Equal("(3.00, -2.00, 0.00)", Where(Scenes.Last.player));
    }

    [Fact]
    public void HpZeroShowsGameOverAfterAMomentAndRetryReloadsWithFullHpAndArrows()
    {
        Scenes.Fresh();
        PlayerPrefs.SetInt("PlayerAmmo", 5);
        var s = Stage();
        Kill(s);
        // The two runs bracket the delay: game over is not shown after 0.26 s but is after 0.32 s.
        Host.Run(0.26f);
        Assert.False(s.gameOverUI.activeSelf);
        Host.Run(0.06f);
        Assert.True(s.gameOverUI.activeSelf && PlayerController.isGameOver);
        // Retry is the chosen button when the game-over menu opens.
        Assert.Equal(1.3f, s.retry.transform.localScale.x, 3);

        Scenes.Tap(KeyCode.Return);
        Assert.True(Host.RunUntil(() => Scenes.Last != s, 1));
        Host.Frame();
        var r = Scenes.Last;
        Assert.Equal(255, r.hp.currentHP);
        Assert.Equal("99", r.shellLabel.text);
        Assert.False(PlayerController.isGameOver || r.gameOverUI.activeSelf);
        Assert.Equal("playing", PlayerController.gameState);
        Assert.Empty(Host.Errors);
    }

    // Up and Down both switch (the chosen button grows 1.3 times); Enter or Space runs the choice.
    [Theory]
    [InlineData(KeyCode.DownArrow, 1, KeyCode.Return, "GameOverS2")]
    [InlineData(KeyCode.UpArrow, 2, KeyCode.Space, "Stage1")]
    public void ArrowKeysSwitchTheChoiceAndEnterOrSpaceRunsIt(KeyCode arrow, int presses, KeyCode run, string scene)
    {
        Scenes.Fresh();
        var s = Stage();
        Kill(s);
        Host.Run(0.4f);
        for (int i = 0; i < presses; i++) Scenes.Tap(arrow);
        // Each arrow press toggles between the two buttons, so an odd count lands on end: one Down
        // chooses end, two Ups come back to retry.
        bool end = presses % 2 == 1;
        Assert.Equal(end ? 1f : 1.3f, s.retry.transform.localScale.x, 3);
        Assert.Equal(end ? 1.3f : 1f, s.end.transform.localScale.x, 3);
        Assert.Equal(presses, Scenes.Sound("Select").playCount);
        int loads = 0;
        // Counting loads, then running another half second, shows the choice loads exactly one
        // scene rather than repeating.
        SceneManager.sceneLoaded += (_, _) => loads++;
        Scenes.Tap(run);
        Assert.True(Host.RunUntil(() => loads == 1, 1));
        Host.Run(0.5f);
        Assert.Equal(1, loads);
        Assert.Equal(scene, Active);
    }

    // The pointer's hover wins over the keys; a click off both buttons does nothing.
    [Fact]
    public void HoverChoosesAndAClickRunsOnlyOnAButton()
    {
        Scenes.Fresh();
        var s = Stage();
        Kill(s);
        Host.Run(0.4f);
        Host.MouseAt(new Vector2(400, 200));
        Scenes.Tap(KeyCode.UpArrow);
        Assert.Equal(1.3f, s.end.transform.localScale.x, 3);
        Assert.Equal(1f, s.retry.transform.localScale.x, 3);
        Host.MouseAt(new Vector2(400, 260));
        // The click at this point hits neither button, so after a second the game over and the
        // stage remain.
        Host.Click();
        Host.Run(1);
        Assert.True(PlayerController.isGameOver && Scenes.Last == s);
        Host.MouseAt(new Vector2(470, 320));
        // This click lands on retry, which reloads Stage1.
        Host.Click();
        Assert.True(Host.RunUntil(() => Scenes.Last != s, 1));
        Assert.Equal("Stage1", Active);
    }

    // End: the end scene with gameState "end", the player left where the scene puts it (even with a
    // checkpoint) playing the downing enemy's animation; Enter returns to "Title" only after 2.5 s.
    [Fact]
    public void EndLoadsTheEndSceneWhereThePlayerPlaysItsEnemyAndEnterAfterAWhileGoesToTitle()
    {
        Scenes.Fresh();
        var s = Stage();
        Checkpoint(s.player, 12);
        // Downing the player with a Wm enemy is what the end scene later reports through nearEnemy
        // and the animator.
        Kill(s, "Wm");
        Host.Run(0.4f);
        Scenes.Tap(KeyCode.DownArrow);
        Scenes.Tap(KeyCode.Return);
        Assert.True(Host.RunUntil(() => Active == "GameOverS2", 1));
        Host.Frame();
        Assert.Equal("end", PlayerController.gameState);
        Assert.True(PlayerController.isGameEnd);
        Assert.Equal("Wm", PlayerPrefs.GetString("nearEnemy"));
        var player = GameObject.FindWithTag("Player");
        // The end scene ignores the checkpoint at x 12 and keeps its own player position.
        Assert.Equal("(0.00, -3.60, 0.00)", Where(player));
        Assert.True(player.GetComponent<Animator>().GetTrigger("WmmoveNN!"));

        Host.Run(2);
        // Enter at about two seconds is ignored; the next Enter, about three seconds in, is past
        // the 2.5 s wait and loads Title.
        Scenes.Tap(KeyCode.Return);
        Host.Run(1);
        Assert.Equal("GameOverS2", Active);
        Scenes.Tap(KeyCode.Return);
        Assert.True(Host.RunUntil(() => Active == "Title", 1));
        // Reaching Title clears the game state to an empty string.
        Assert.Equal("", PlayerController.gameState);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("Stage1", "Stage2")]
    [InlineData("Stage2", "Stage3")]
    [InlineData("Stage3", "UntilEnd")]
    public void GoalStopsThePlayerFadesAndLoadsTheNextStage(string from, string next)
    {
        Scenes.Fresh();
        Scenes.Enter(from);
        var s = Scenes.Last;
        var goal = new GameObject("Goal").AddComponent<GoalObject>();
        // The frame lets the goal finish its setup before the player touches it.
        Host.Frame();
        Checkpoint(s.player, 12);
        var body = s.player.GetComponent<Rigidbody2D>();
        // A nonzero velocity lets the zero check below show that the goal stopped the body.
        body.velocity = new Vector2(3, 0);
        Host.Trigger(s.player, goal.gameObject);
        Assert.Equal("stay", PlayerController.gameState);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.True(Host.RunUntil(() => Active == next, 1));
        // The fade image is fully opaque by the time the next scene is active.
        Assert.Equal(1f, s.game.fadeSceneLoader.fadeImage.color.a, 3);
        // When the next scene has no object tagged Player, the check falls back to 0.
        Assert.Equal(0f, GameObject.FindWithTag("Player")?.transform.position.x ?? 0f); // not at the checkpoint left behind
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnEnemyAtTheGoalClearsNothing()
    {
        Scenes.Fresh();
        var s = Stage();
        var goal = new GameObject("Goal").AddComponent<GoalObject>();
        Host.Frame();
        // An enemy entering the goal changes neither the game state nor the scene; only the
        // player's touch below clears the stage.
        Host.Trigger(Scenes.Enemy("Im", 5).gameObject, goal.gameObject);
        Host.Run(1);
        Assert.Equal("playing", PlayerController.gameState);
        Assert.Equal("Stage1", Active);
        Host.Trigger(s.player, goal.gameObject);
        Assert.True(Host.RunUntil(() => Active == "Stage2", 1));
    }

    [Fact]
    public void AFallBelowTheStagePutsThePlayerAtTheLastCheckpointWithFullHpAndNoHits()
    {
        Scenes.Fresh();
        var s = Stage();
        Checkpoint(s.player, 12);
        GameObject im = Scenes.Enemy("Im", 14).gameObject;
        Host.Frame();
        Host.Trigger(s.player, im);
        Host.Trigger(s.player, im);
        // A y of -10.5 counts as below the stage; one frame is enough for the fall to be caught
        // and the player moved back.
        s.player.transform.position = new Vector3(14, -10.5f, 0);
        Host.Frame();
        Assert.Equal(new Vector3(12, -3.6f, 0), s.player.transform.position);
        Assert.Equal(255, s.hp.currentHP);
        Host.Trigger(s.player, im);
        Assert.False(s.controller.isDown); // hits counted from 0 again

        // The next stage's fall does not go back to the checkpoint of the stage left behind.
        var goal = new GameObject("Goal").AddComponent<GoalObject>();
        Host.Frame();
        Host.Trigger(s.player, goal.gameObject);
        Assert.True(Host.RunUntil(() => Active == "Stage2", 1));
        Host.Frame();
        GameObject player = Scenes.Last.player;
        // In Stage2 no checkpoint was taken, so the fall returns the player to the scene's start
        // position, not to x 12.
        player.transform.position = new Vector3(14, -10.5f, 0);
        Host.Frame();
        Assert.Equal(new Vector3(0, -3.6f, 0), player.transform.position);
        Assert.Empty(Host.Errors);
    }
}
