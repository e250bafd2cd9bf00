/*
 * Drives the game's menu scenes through the UnityStandIn host and checks which scene loads, and
 * when, after each button, key or timer. Every test starts from Scenes.Fresh, then builds or
 * enters scenes through Host.RegisterScene, Scenes.Enter or Title(), advances simulated time with
 * Host.Run, Host.Frame or Host.RunUntil, and ends by asserting Host.Errors is empty. The helpers
 * share the host's active scene, PlayerPrefs and the JsonDataManager singleton, so each test sets
 * its saved values after Fresh and before or after entering a scene, as its assertions need.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// Start, title menu, secret command, Reflection menu, Omake gallery.
public class MenuTests
{
    static string Scene => SceneManager.GetActiveScene().name;
    static T Find<T>() where T : Object => Object.FindAnyObjectByType<T>();
    /// <summary>
    /// Finds a public parameterless method by name through reflection and invokes it, so a button
    /// name taken from InlineData calls its handler directly; a name with no such method fails the
    /// test with an exception rather than an assertion.
    /// </summary>
    static void Click(object target, string handler) => target.GetType().GetMethod(handler).Invoke(target, null);

    // The scene stays until 0.1 s before the given time, then the next one loads.
    static void LoadsAfter(float seconds, string next)
    {
        string now = Scene;
        Host.Run(seconds - 0.1f);
        Assert.Equal(now, Scene);
        Assert.True(Host.RunUntil(() => Scene == next, 0.2f));
    }

    /// <summary>
    /// Enters the Title scene and returns its manager; the tests call it again after changing
    /// PlayerPrefs so that the manager reads the new values.
    /// </summary>
    static TitleManager Title()
    {
        Scenes.Enter("Title");
        return Find<TitleManager>();
    }

    // The Reflection scene (its menu, click sound, the UI it hides, its fade), entered from the title.
    static ReflectionManager Reflection()
    {
        Host.RegisterScene("Reflection", () =>
        {
            StartScenes.Sound("Click");
            var menu = new GameObject("ReflectionManager").AddComponent<ReflectionManager>();
            menu.fadeSceneLoader = StartScenes.Fader();
            Scenes.Set(menu, "titleUI", new GameObject("TitleUI"));
        });
        // Reflection is reached by way of Title, so the title scene and its singletons already
        // exist when the Reflection builder runs.
        Title();
        Scenes.Enter("Reflection");
        return Find<ReflectionManager>();
    }

    // The Omake scene: the manager, the gallery player, its camera, the event stopper and the background.
    static void BuildOmake()
    {
        new GameObject("OmakeManager").AddComponent<OmakeManager>().fadeSceneLoader = StartScenes.Fader();
        var player = new GameObject("Player");
        player.AddComponent<Animator>();
        player.AddComponent<OmakePlayer>();
        new GameObject("AnimationEventManager").AddComponent<AnimationEventManager>();
        // The camera is tagged MainCamera so that Camera.main in the zoom test resolves to it.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<OmakeCamera>();
        new GameObject("StopAnimationEvent").AddComponent<StopAnimationEvent>();
        new GameObject("omakehaikei2").AddComponent<SpriteRenderer>();
    }

    [Fact]
    public void BootFadesIntoSplashAndSplashIntoTitle()
    {
        Scenes.Fresh();
        Host.LoadScene(StartScenes.Boot);
        foreach (string next in new[] { "Splash", "Title" })
        {
            // The loader is found before time advances, so the alpha checked after the load
            // belongs to the fade of the scene being left: 0 for the first 3.4 s, then above 0.9
            // by the time the next scene is active.
            FadeSceneLoader fade = Find<FadeSceneLoader>();
            Host.Run(3.4f);
            Assert.Equal(0f, fade.fadeImage.color.a);
            Assert.True(Host.RunUntil(() => Scene == next, 1.2f));
            Assert.True(fade.fadeImage.color.a > 0.9f);
        }
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(0, 1f)]
    [InlineData(1, 0f)]
    public void TrialImageShowsOnlyWhileTotalsAreZeroThenGoesToTitle(int total, float alpha)
    {
        Scenes.Fresh();
        // A Trial scene that shows the trial image only while the stored totals are zero: total 0
        // expects alpha 1 and total 1 expects alpha 0, and either way Title loads after 3.8 s.
        Host.RegisterScene("Trial", () =>
        {
            new GameObject("JsonDataManager").AddComponent<JsonDataManager>();
            var image = new GameObject("TrialImage");
            image.AddComponent<SpriteRenderer>();
            image.AddComponent<TrialImage>().fadeSceneLoader = StartScenes.Fader();
        });
        Host.LoadScene("Trial");
        JsonDataManager.instance.InitializeData();
        JsonDataManager.instance.AddValueToKey("Hm", total);
        Host.Run(0.2f);
        Assert.Equal(alpha, Find<TrialImage>().GetComponent<SpriteRenderer>().color.a);
        LoadsAfter(3.8f, "Title");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CheckpointEnablesContinueWhichLoadsTheStageAtTheSavedX()
    {
        Scenes.Fresh();
        TitleManager title = Title();
        Host.Run(0.1f);
        // Before any checkpoint the continue button is disabled, grey and its child keeps scale
        // one.
        Assert.Equal((false, Color.gray, Vector3.one), (title.btn.interactable, title.btn.GetComponentInChildren<TMP_Text>().color, title.btn.transform.GetChild(0).localScale));

        Scenes.Enter("Stage1");
        var point = new GameObject("RespawnPoint");
        point.transform.position = new Vector3(12, 5, 3);
        point.AddComponent<RespawnPointTrigger>();
        // Touching a respawn point at (12, 5, 3) is what saves the checkpoint; only its x carries
        // over, since the player later appears at (12, -3.6, 0).
        Host.Trigger(point, Scenes.Last.player);

        title = Title();
        Host.Run(0.1f);
        Assert.Equal((true, Color.white), (title.btn.interactable, title.btn.GetComponentInChildren<TMP_Text>().color));
        // The child's scale is only asserted to differ from one once continue is enabled.
        Assert.NotEqual(Vector3.one, title.btn.transform.GetChild(0).localScale);
        title.ContinueButton();
        Assert.True(Host.RunUntil(() => Scene == "Stage1", 2.1f));
        Assert.Equal(new Vector3(12, -3.6f, 0), Scenes.Last.player.transform.position);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// x is the expected spawn x for stage scenes; 0 marks the menu scenes that have no player, and
    /// those cases return before the position and save checks.
    /// </summary>
    [Theory]
    [InlineData("Stage1Button", "Stage1", -4.8f)]
    [InlineData("Stage2Button", "Stage2", -1.85f)]
    [InlineData("Stage3Button", "Stage3", -207.98f)]
    [InlineData("ReflectionButton", "Reflection", 0f)]
    [InlineData("OmakeButton", "Omake", 0f)]
    public void MenuButtonsHideTheMenuFadeAndLoadTheirScene(string button, string scene, float x)
    {
        Scenes.Fresh();
        TitleManager title = Title();
        Click(title, button);
        Assert.False(Scenes.Get<GameObject>(title, "titleUI").activeSelf);
        LoadsAfter(2f, scene);
        Host.Frame();
        Assert.Empty(Host.Errors);
        if (x == 0) return;
        Assert.Equal(new Vector3(x, -3.6f, 0), Scenes.Last.player.transform.position);
        // Entering a stage by its button stores that stage as SavedScene and shows an ammo count
        // of 20.
        Assert.Equal((scene, "20"), (PlayerPrefs.GetString("SavedScene"), Scenes.Last.shellLabel.text));
    }

    [Fact]
    public void NewGameResetsTheProgressAndLoadsTheOpening()
    {
        Scenes.Fresh();
        TitleManager title = Title();
        JsonDataManager data = JsonDataManager.instance;
        data.InitializeData();
        // Progress, lives, mode and checkpoint are all given non-default values first, so the
        // assertions below show that NewGameButton cleared each of them.
        data.AddValueToKey("Hm", 3);
        PlayerPrefs.SetInt("PlayerCount", 2);
        PlayerPrefs.SetInt("IsMugen", 1);
        PlayerPrefs.SetFloat("RespawnPointX", 12);

        title.NewGameButton();
        LoadsAfter(2f, "OpeningMovie");
        data.CheckValueCount();
        Assert.True(data.isZeroCount);
        // The default 9 tells a stored 0 apart from a missing key: the counts must be stored as 0,
        // while RespawnPointX must be deleted.
        Assert.Equal((0, 0, false), (PlayerPrefs.GetInt("PlayerCount", 9), PlayerPrefs.GetInt("IsMugen", 9), PlayerPrefs.HasKey("RespawnPointX")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FirstRunClearsPrefsOnceThenAClearedGameUnlocksTheMenuAndOptions()
    {
        Scenes.Fresh();
        // GameCleared set before the very first title visit is wiped by the first-run clearing, so
        // the unlockable buttons and the invincible toggle stay hidden.
        PlayerPrefs.SetInt("GameCleared", 1);
        TitleManager title = Title();
        Behaviour[] Unlocked() => new Behaviour[] { title.btn1, title.btn2, title.btn3, title.btn4, Scenes.Get<Toggle>(title, "invincibleModeToggle") };
        Assert.False(PlayerPrefs.HasKey("GameCleared"));
        Assert.All(Unlocked(), b => Assert.False(b.gameObject.activeSelf));

        // On the second visit the flag survives, the four extra buttons and the toggle appear, and
        // the toggle starts on because InvincibleMode is 1.
        PlayerPrefs.SetInt("GameCleared", 1);
        PlayerPrefs.SetInt("InvincibleMode", 1);
        title = Title();
        var toggle = Scenes.Get<Toggle>(title, "invincibleModeToggle");
        var titleUI = Scenes.Get<GameObject>(title, "titleUI");
        Assert.All(Unlocked(), b => Assert.True(b.gameObject.activeSelf));
        Assert.True(toggle.isOn);
        // A cleared game also sets each of these ten keys to 1.
        Assert.All(new[] { "Hm", "Sm", "Mm", "Bm", "Im", "SSm", "Wm", "Um", "Km", "MW" }, key => Assert.Equal(1, PlayerPrefs.GetInt(key)));

        title.OptionButton();
        Assert.Equal((true, false), (toggle.gameObject.activeInHierarchy, titleUI.activeSelf));
        // Changing the toggle writes InvincibleMode at once, without a separate save step.
        toggle.isOn = false;
        Assert.Equal(0, PlayerPrefs.GetInt("InvincibleMode", 9));
        title.BackButton();
        Assert.Equal((false, true), (toggle.gameObject.activeInHierarchy, titleUI.activeSelf));
        title.ExitButton();
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void LeftCtrlAndFStoreGameCleared()
    {
        Scenes.Fresh();
        Title();
        new GameObject("SecretCommand").AddComponent<SecretCommand>();
        // F alone does nothing; only F tapped while LeftControl is held stores GameCleared and
        // plays the click sound once.
        Scenes.Tap(KeyCode.F);
        Assert.Equal(0, PlayerPrefs.GetInt("GameCleared"));
        Host.Press(KeyCode.LeftControl);
        Scenes.Tap(KeyCode.F);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("GameCleared"), Scenes.Sound("Click").playCount));
        Assert.True(Title().btn4.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("Hm", "NN!Hmmove")]
    [InlineData("Mm", "Mmmove")]
    [InlineData("Sm", "NN!Smmove")]
    [InlineData("Um", "UmmoveNN!")]
    [InlineData("Wm", "WmmoveNN!")]
    [InlineData("Bm", "NN!Bmmove")]
    [InlineData("Im", "NN!Immove")]
    [InlineData("Km", "KmmoveNN!")]
    [InlineData("MW", "MWmoveNN!")]
    public void EnemyButtonEndsTheGameBetweenTwoOfThatEnemyAndEnterReturns(string code, string trigger)
    {
        Scenes.Fresh();
        // The enemy prefab is registered as a resource under its code, so the game-over scene can
        // create the two copies found below as code + "(Clone)".
        Host.RegisterResource(code, Host.Asset(code));
        Click(Reflection(), code + "End");
        Assert.Equal("end", PlayerController.gameState);
        LoadsAfter(2f, "GameOverS2");
        Host.Frame();

        Assert.True(GameObject.FindWithTag("Player").GetComponent<Animator>().GetTrigger(trigger));
        GameObject left = GameObject.Find(code + "(Clone)");
        // Renaming the first match makes the second Find return the other copy; the first one
        // stands at x -5 facing left (scale -1), the second at x 5 facing right.
        left.name = "left";
        GameObject right = GameObject.Find(code + "(Clone)");
        Assert.Equal((new Vector3(-5, -3.6f, 0), -1f), (left.transform.position, left.transform.localScale.x));
        Assert.Equal((new Vector3(5, -3.6f, 0), 1f), (right.transform.position, right.transform.localScale.x));

        // Return at 2.3 s is ignored and the state stays "end"; Return after another 0.3 s goes
        // back to Reflection within 1.1 s, clearing gameState and isReflection.
        Host.Run(2.3f);
        Scenes.Tap(KeyCode.Return);
        Assert.Equal("end", PlayerController.gameState);
        Host.Run(0.3f);
        Scenes.Tap(KeyCode.Return);
        Assert.True(Host.RunUntil(() => Scene == "Reflection", 1.1f));
        Assert.Equal(("", 0), (PlayerController.gameState, PlayerPrefs.GetInt("isReflection")));
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData("TitleButton", "Title", "Medium")]
    [InlineData("Ending1Button", "UntilEnd", "High")]
    [InlineData("Ending2Button", "UntilEnd", "Medium")]
    [InlineData("Ending3Button", "UntilEnd", "Low")]
    public void ReflectionTitleAndEndingButtonsLoadTheirSceneWithTheChosenScore(string button, string scene, string score)
    {
        Scenes.Fresh();
        ReflectionManager menu = Reflection();
        JsonDataManager.instance.InitializeData();
        // The same total of 7 is stored for every case, so the expected score is set by the
        // button: Title gives Medium and the three endings give High, Medium and Low.
        JsonDataManager.instance.AddValueToKey("Hm", 7);
        Click(menu, button);
        LoadsAfter(2f, scene);
        JsonDataManager.instance.CheckTotalValue();
        Assert.Equal(score, JsonDataManager.instance.Score);
        Assert.Empty(Host.Errors);
    }

    // Elsewhere StopAnimationEvent clears the flag, and the same events are not ignored.
    [Theory]
    [InlineData("Omake", true)]
    [InlineData("Stage1", false)]
    public void OmakeTogglesTheBackgroundCancelsIgnoresDamageEventsAndReturns(string scene, bool ignored)
    {
        Scenes.Fresh();
        Host.RegisterScene(scene, BuildOmake);
        // The flag starts opposite to the expected value, so the assertion below shows that
        // entering the scene itself set it: on in Omake, off in Stage1.
        DataManager.ignoreAnimationEvents = !ignored;
        Scenes.Enter(scene);
        var omake = Find<OmakeManager>();
        var events = Find<AnimationEventManager>();
        var background = GameObject.Find("omakehaikei2").GetComponent<SpriteRenderer>();
        // Each ChangeBackground call flips the second background between alpha 0 and 1.
        omake.ChangeBackground();
        Assert.Equal(0f, background.color.a);
        omake.ChangeBackground();
        Assert.Equal(1f, background.color.a);

        GameObject player = GameObject.Find("Player");
        Animator animator = player.GetComponent<Animator>();
        animator.SetTrigger("SmMove");
        events.isButtonOn = true;
        // Cancel both resets the pending move trigger and clears isButtonOn.
        omake.CancelButton();
        Assert.Equal((false, false), (animator.GetTrigger("SmMove"), events.isButtonOn));

        Assert.Equal(ignored, DataManager.ignoreAnimationEvents);
        events.isButtonOn = true;
        // With events ignored the four damage events play the down motion; with them honoured no
        // state is played. Either way isButtonOn ends false.
        foreach (string damage in new[] { "DamagePerTime", "slipDamage", "SmMoveN", "SmMoveNEnd" }) Host.AnimationEvent(player, damage);
        Assert.Equal((ignored ? "PlayerNN!DamegeDownMotion" : "", false), (animator.playedState, events.isButtonOn));

        omake.ReturnButton();
        LoadsAfter(2f, "Title");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ZZoomsInAndBackOutIgnoringZWhileZooming()
    {
        Scenes.Fresh();
        Host.RegisterScene("Omake", BuildOmake);
        Host.LoadScene("Omake");
        Camera camera = Camera.main;
        Host.Frame();
        // Each pass taps Z twice; the second tap falls inside the 0.4 s zoom and is ignored. The
        // first pass zooms the 60° view to 60 / 1.4 ≈ 42.857° with the camera at y -0.5, and the
        // second pass returns it to 60° at y 0, checked to 3 decimals.
        for (int i = 0; i < 2; i++)
        {
            Scenes.Tap(KeyCode.Z);
            Scenes.Tap(KeyCode.Z);
            Host.Run(0.4f);
            Assert.Equal(i == 0 ? 60f / 1.4f : 60f, camera.fieldOfView, 3);
            Assert.Equal(new Vector3(0, i == 0 ? -0.5f : 0, 0), camera.transform.position);
        }
    }
}
