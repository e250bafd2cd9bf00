using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

// Progress data (data.json totals, their flags in PlayerPrefs) and the ending's camera.
public class ProgressTests
{
    static readonly string[] Keys = { "Hm", "Sm", "Mm", "Bm", "Im", "SSm", "Wm", "Um", "Km", "MW" };

    // The title's New Game, as the user clicks it.
    static void NewGame()
    {
        Scenes.Enter("Title");
        Object.FindAnyObjectByType<TitleManager>().NewGameButton();
    }

    // In the stage last built, an enemy of that type touches the player once and takes its last HP.
    static void Die(string type)
    {
        Host.Frame();
        Scenes.Stage s = Scenes.Last;
        GameObject enemy = Scenes.Enemy(type, 0.5f).gameObject;
        s.hp.currentHP = 5;
        Host.Trigger(s.player, enemy);
        Host.Frame();
        Assert.Equal(0, s.hp.currentHP);
    }

    // The totals as data.json holds them.
    static Dictionary<string, int> Totals()
    {
        var c = new DataContainer();
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.persistentDataPath, "data.json")), c);
        return c.dataList.ToDictionary(d => d.key, d => d.value);
    }

    [Fact]
    public void GameOverByEnemyCountsItAndTheDataSurviveARestart()
    {
        Scenes.Fresh();
        string path = Application.persistentDataPath;
        NewGame();
        Host.LoadScene("Stage1");
        Die("Im");
        Assert.Equal(1, Totals()["Im"]);
        Assert.Equal(1, PlayerPrefs.GetInt("Im"));
        Assert.Equal("Im", PlayerPrefs.GetString("nearEnemy"));

        // The program starts again: the stage's data manager loads data.json and the flags.
        Scenes.Fresh(path);
        Host.LoadScene("Stage1");
        Die("Sm");
        Assert.Equal(1, Totals()["Im"]);
        Assert.Equal(1, Totals()["Sm"]);
        Assert.Equal(1, PlayerPrefs.GetInt("Im"));
        Assert.Equal(1, PlayerPrefs.GetInt("Sm"));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("Im", 2)]
    [InlineData("Zz", 0)] // a type the data list does not hold is skipped
    public void GameOverAfterRetryCountsOnTheKeptDataManager(string type, int total)
    {
        Scenes.Fresh();
        NewGame();
        Host.LoadScene("Stage1");
        JsonDataManager data = JsonDataManager.instance;
        Die(type);
        Scenes.Stage first = Scenes.Last;
        first.retry.onClick.Invoke();
        Assert.True(Host.RunUntil(() => Scenes.Last != first, 1f));
        Die(type);
        Assert.True(data != null);
        Assert.Same(data, JsonDataManager.instance);
        Assert.Equal(total, Totals().Values.Sum());
        Assert.Equal(total > 0 ? 1 : -1, PlayerPrefs.GetInt(type, -1));
        Assert.Equal(type, PlayerPrefs.GetString("nearEnemy"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NewGameResetsTheTotalsAndTheFlags()
    {
        Scenes.Fresh();
        string path = Application.persistentDataPath;
        NewGame();
        Host.LoadScene("Stage1");
        Die("Im");
        Scenes.Fresh(path);
        NewGame();
        Assert.Equal(Keys, Totals().Keys);
        Assert.All(Totals().Values, v => Assert.Equal(0, v));
        Assert.Equal(0, PlayerPrefs.GetInt("Im")); // the saved flag too

        // The next game over writes the flags from the reset totals.
        Host.LoadScene("Stage1");
        Die("Sm");
        Assert.Equal(0, Totals()["Im"]);
        Assert.Equal(0, PlayerPrefs.GetInt("Im"));
        Assert.Equal(1, PlayerPrefs.GetInt("Sm"));
    }

    [Fact]
    public void ClearedTitleTurnsEveryFlagOnForGood()
    {
        Scenes.Fresh();
        string path = Application.persistentDataPath;
        NewGame();
        PlayerPrefs.SetInt("GameCleared", 1);
        Scenes.Enter("Title");
        Assert.All(Keys, k => Assert.Equal(1, PlayerPrefs.GetInt(k)));

        // A game over writes the cached flags: they stay on, also after a restart.
        Host.LoadScene("Stage1");
        Die("Im");
        Scenes.Fresh(path);
        Assert.All(Keys, k => Assert.Equal(1, PlayerPrefs.GetInt(k)));
    }

    // "UntilEnd" as its scene holds it: the camera with UntilCamera, the boss and the player.
    static Transform BuildUntilEnd()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(3, 2, -10);
        var until = new GameObject("UntilCamera").AddComponent<UntilCamera>();
        until.mainCamera = camera.AddComponent<Camera>();
        until.enemyPosition = new GameObject("Boss").transform;
        until.enemyPosition.position = new Vector3(20, -3, 0);
        until.playerPosition = new GameObject("Player").transform;
        until.playerPosition.position = new Vector3(-12, -3.6f, 0);
        return camera.transform;
    }

    [Theory]
    [InlineData(15, null, 15f, 15f)] // High pans to 15 and holds
    [InlineData(14, null, 7f, 7f)]   // Medium pans to 7
    [InlineData(5, null, 7f, 7f)]
    [InlineData(4, null, 7f, -10f)]  // Low pans to 7 and back
    [InlineData(0, "High", 15f, 15f)] // a reflection ending takes its choice
    [InlineData(20, "Medium", 7f, 7f)]
    [InlineData(20, "Low", 7f, -10f)]
    [InlineData(17, "Low", 15f, 15f, true)] // the title after a reflection ending drops its choice
    public void EndingPansTheCameraForTheScore(int total, string choice, float afterPan, float atEnd, bool titleBetween = false)
    {
        Scenes.Fresh();
        JsonDataManager data = new GameObject("JsonDataManager").AddComponent<JsonDataManager>();
        Host.Frame();
        data.InitializeData();
        data.AddValueToKey("Hm", total);
        if (choice != null)
        {
            PlayerPrefs.SetInt("isReflectionEnding", 1);
            PlayerPrefs.SetString("Test", choice);
        }
        if (titleBetween)
        {
            PlayerPrefs.SetInt("IsFirstRun", 0); // the title has been seen before the reflection
            Scenes.Enter("Title");
        }
        Transform camera = null;
        Host.RegisterScene("UntilEnd", () => camera = BuildUntilEnd());
        Scenes.Enter("UntilEnd");
        Assert.Equal(new Vector3(-10, 0, -10), camera.position);
        Host.Run(3.3f);
        Assert.Equal(afterPan, camera.position.x, 3);
        Host.Run(5.2f);
        Assert.Equal(atEnd, camera.position.x, 3);
        Assert.Equal(0f, camera.position.y);
        Assert.Empty(Host.Errors);
    }
}
