using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The stand-in keeps global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the objects that a scene's scripts look up, as the engine's scene files hold them.
public static class Scenes
{
    public static readonly string[] SoundNames =
    {
        "Click", "Select", "Item_Heal", "Arrow", "Item_YumiyaCatch", "Kick", "Iwa", "dog_barking",
        "Hm_Attack", "Hm_Down", "Im_Down", "Sm_Attack", "Sm_Down", "SSm_Attack", "SSm_Down",
        "mizuoto5", "mizuoto9", "Um_Down", "Wm_Down",
    };

    // The objects of the last stage built.
    public static Stage Last;

    // A new engine and the game's static state as at program start; the first scenes registered.
    public static void Fresh(string dataPath = null)
    {
        Host.Reset(dataPath);
        PlayerController.isGameOver = PlayerController.isGameEnd = false;
        PlayerController.gameState = "";
        GameManager.isPause = false;
        DataManager.ignoreAnimationEvents = false;
        StartScenes.Register();
        foreach (string stage in new[] { "Stage1", "Stage2", "Stage3" }) Host.RegisterScene(stage, () => BuildStage());
        Host.RegisterScene("GameOverS2", BuildEndScene);
    }

    public static void Set(object target, string field, object value) => StartScenes.Assign(target, field, value);

    public static T Get<T>(object target, string field)
        => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    // Loads a scene and runs one frame, so its objects' Start has run.
    public static void Enter(string scene)
    {
        Host.LoadScene(scene);
        Host.Frame();
    }

    // A key pressed for one frame, then released, and the frame that sees the release.
    public static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame();
    }

    public static AudioSource Sound(string name) => GameObject.Find(name).GetComponent<AudioSource>();

    public static void Sounds()
    {
        foreach (string name in SoundNames) StartScenes.Sound(name);
    }

    // An enemy body with the components its controller looks up; the controller is added by the caller.
    public static Enemy Enemy(string type, float x, string tag = "Enemy")
    {
        var go = new GameObject(type) { tag = tag };
        go.transform.position = new Vector3(x, -3.6f, 0);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Animator>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<AudioSource>();
        Enemy enemy = go.AddComponent<Enemy>();
        enemy.enemyType = type;
        enemy.attackPower = 10;
        enemy.gatyaHPDec = 10;
        enemy.speed = 2f;
        return enemy;
    }

    public class Stage
    {
        public GameObject player, gameOverUI, pauseUI, camera;
        public PlayerController controller;
        public PlayerDown down;
        public HPbar hp;
        public PlayerAttack attack;
        public GatyaHPbar gatya;
        public GameManager game;
        public Button retry, end;
        public TMP_Text shellLabel;
    }

    // A stage as the stage scenes hold it: sounds, the player, its bars, the game manager and its UI,
    // the camera, and the persistent data and respawn managers.
    public static Stage BuildStage()
    {
        var s = new Stage();
        Sounds();
        new GameObject("JsonDataManager").AddComponent<JsonDataManager>();
        new GameObject("RespawnManager").AddComponent<RespawnManager>();
        new GameObject("HPbar_waku").AddComponent<Image>();

        s.player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        s.player.transform.position = new Vector3(0, -3.6f, 0);
        s.player.AddComponent<Rigidbody2D>();
        s.player.AddComponent<BoxCollider2D>();
        s.player.AddComponent<Animator>();
        s.controller = s.player.AddComponent<PlayerController>();
        s.down = s.player.AddComponent<PlayerDown>();
        s.hp = s.player.AddComponent<HPbar>();
        Set(s.hp, "_image", new GameObject("HPbar").AddComponent<Image>());
        s.hp.hpbar_Sprite = new[] { new Sprite(), new Sprite(), new Sprite() };
        s.attack = s.player.AddComponent<PlayerAttack>();
        s.shellLabel = s.attack.shellLabel = new GameObject("ShellLabel").AddComponent<TMP_Text>();
        s.attack.yumiyaPrefab = Host.Asset("yumiya");
        s.attack.yumiyaUnderPrefab = Host.Asset("yumiyaUnder");
        s.attack.yumiyaUnderPrefab.AddComponent<Rigidbody2D>();
        s.attack.yumiyaUnderPrefab.AddComponent<UnderArrow>();
        s.attack.mugenyumiyaPrefab = Host.Asset("mugenyumiya");
        s.attack.mugenyumiyaUnderPrefab = Host.Asset("mugenyumiyaUnder");
        s.attack.attackObjectPrefab = Host.Asset("KickAttack");
        s.attack.attackObjectPrefab.tag = "PlayerAttack";
        s.attack.attackObjectPrefab.AddComponent<Rigidbody2D>();
        s.attack.attackObjectPrefab.AddComponent<KickAttack>();
        new GameObject("mugen_emoji!").AddComponent<SpriteRenderer>();

        s.gatya = new GameObject("GatyaHPbar").AddComponent<GatyaHPbar>();
        Set(s.gatya, "_image", new GameObject("GatyaFill").AddComponent<Image>());
        s.gatya.hpBarFrame = new GameObject("GatyaFrame");

        s.camera = new GameObject("Main Camera") { tag = "MainCamera" };
        s.camera.AddComponent<Camera>();
        s.camera.AddComponent<FollowCamera>();

        s.gameOverUI = new GameObject("GameOverUI");
        s.pauseUI = new GameObject("PauseUI");
        s.retry = UIButton("Retry", new Vector2(400, 300));
        s.end = UIButton("End", new Vector2(400, 200));
        s.gameOverUI.SetActive(false);
        s.pauseUI.SetActive(false);
        s.game = new GameObject("GameManager").AddComponent<GameManager>();
        s.game.fadeSceneLoader = StartScenes.Fader();
        s.game.retryButton = s.retry;
        s.game.endButton = s.end;
        s.retry.onClick.AddListener(s.game.LoadCurrentScene);
        s.end.onClick.AddListener(s.game.LoadGOScene);
        Set(s.game, "gameOverUI", s.gameOverUI);
        Set(s.game, "pauseUI", s.pauseUI);
        Last = s;
        return s;
    }

    // A 160 x 60 button at a screen position, with its RectTransform.
    public static Button UIButton(string name, Vector2 at)
    {
        var go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<RectTransform>().size = new Vector2(160, 60);
        return go.AddComponent<Button>();
    }

    // The end scene "GameOverS2": the player with its end animation, the game manager and the enemy maker.
    public static void BuildEndScene()
    {
        StartScenes.Sound("Click");
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0, -3.6f, 0);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<PlayerController>();
        player.AddComponent<PGameOverEnd>();
        new GameObject("CreateManager").AddComponent<CreateManager>();
        new GameObject("GameManager").AddComponent<GameManager>().fadeSceneLoader = StartScenes.Fader();
    }
}
