/*
 * Checks enemy behaviour and two cut-scene events by building a small stage with Host and Scenes,
 * stepping simulated time with Host.Frame, Run and RunUntil, and then checking positions,
 * velocities, animator flags, HP, sprite colours and sound play counts. Every test begins with
 * Stage. Stage resets the scenes, registers the attack and Im prefabs as resources and loads
 * Stage1. It then adds a CreateManager and a SpwnEnemyEvent tied to that stage's camera and
 * player, and runs the optional build callback before the warm-up. Add places an enemy and
 * attaches a controller type taken from the test data, and Kick hits an enemy with a clone of the
 * player's attack prefab. Because all waits run on simulated time, the timing windows in the
 * assertions are narrow, and most tests also require Host.Errors to stay empty.
 */
using System;
using UnityEngine;
using UnityStandIn;
using Xunit;

// Enemies, cut-scenes.
public class EnemyTests
{
    /// <summary>
    /// Static so that Stage can pass the SpwnEnemyEvent it builds to the spawn test; each Stage
    /// call replaces it.
    /// </summary>
    static SpwnEnemyEvent spwn;

    // Stage1 with the attack and "Im" prefabs, a CreateManager (x 30) and the SpwnEnemyEvent, run past
    // the enemies' first idle time (Time.time starts at 0 here, not after the title).
    static Scenes.Stage Stage(Action build = null)
    {
        Scenes.Fresh();
        foreach (string a in new[] { "ImAtkObj", "SmAtkObj", "SSmAtkObj" })
        {
            GameObject atk = Host.Asset(a);
            // Each enemy attack prefab gets an EnemyAtkObj with attack power 5 and is registered
            // under its own name. The Attacker test later finds its clone under that name followed
            // by "(Clone)".
            atk.AddComponent<EnemyAtkObj>().attackPower = 5;
            Host.RegisterResource(a, atk);
        }
        GameObject im = Host.Asset("Im");
        im.tag = "Enemy";
        // Components are added by Type through the non-generic AddComponent, so the Im prefab gets
        // them all before its Enemy, which is given the type Im.
        foreach (Type t in new[] { typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(SpriteRenderer), typeof(AudioSource), typeof(ImController) }) im.AddComponent(t);
        im.AddComponent<Enemy>().enemyType = "Im";
        Host.RegisterResource("Im", im);
        Host.LoadScene("Stage1");
        Scenes.Stage s = Scenes.Last;
        // The spawn test expects the first spawned Im at x 30, which is the x given here.
        new GameObject("CreateManager").AddComponent<CreateManager>().transform.position = new Vector3(30, -3.6f, 0);
        spwn = new GameObject("SpwnEnemyEvent").AddComponent<SpwnEnemyEvent>();
        spwn.mainCamera = s.camera.GetComponent<Camera>();
        spwn.playerPosition = s.player.transform;
        // The callback runs after the scene and both events exist but before the 2.2 s run.
        build?.Invoke();
        // Because this run comes after build, enemies made in the callback share the warm-up,
        // while enemies made with Add after Stage returns start fresh.
        Host.Run(2.2f);
        return s;
    }

    static Enemy Add(string code, Type controller, float x)
    {
        // The enemy code and x go to Scenes.Enemy, and the controller is attached afterwards as a
        // Type, so each Theory row can pick it.
        Enemy e = Scenes.Enemy(code, x);
        e.gameObject.AddComponent(controller);
        return e;
    }

    // The kick hitbox touching the enemy.
    static void Kick(Enemy e) =>
        Host.Collide(UnityEngine.Object.Instantiate(Scenes.Last.attack.attackObjectPrefab, e.transform.position, Quaternion.identity), e.gameObject);

    /// <summary>
    /// Accepts the attack either as a held bool or as a pending trigger, so that one theory can
    /// cover all three attackers.
    /// </summary>
    static bool Attacking(Animator a, string p) => a.GetBool(p) || a.GetTrigger(p);

    /// <summary>
    /// Both jumpers use the code Hm and differ only in controller; each row gives the expected leap
    /// velocity.
    /// </summary>
    [Theory]
    [InlineData(typeof(HmController), 7.2f, 7.004f)]
    [InlineData(typeof(UmController), 6.8f, 8.287f)]
    public void Jumper_WalksToThePlayerThenLeaps(Type controller, float vx, float vy)
    {
        Stage();
        Enemy e = Add("Hm", controller, 8);
        var anim = e.GetComponent<Animator>();
        // Placed at x 8, the enemy must be walking toward smaller x after 0.2 s.
        Host.Run(0.2f);
        Assert.True(anim.GetBool("Walk"));
        Assert.True(e.transform.position.x < 8);
        // Scale x 1 goes with moving toward smaller x; the enemy at x -3 in
        // NotPlaying_EnemyOnlyFacesThePlayer faces the other way with -1.
        Assert.Equal(1f, e.transform.localScale.x);
        var rb = e.GetComponent<Rigidbody2D>();
        // RunUntil steps frames until the condition holds or 2 s pass, and reports which happened;
        // the first non-zero velocity is the leap.
        Assert.True(Host.RunUntil(() => rb.velocity != Vector2.zero, 2));
        Assert.True(anim.GetBool("Attack"));
        // The leap heads toward smaller x, hence -vx. Values are compared to three decimals, for
        // Hm -7.2 and 7.004.
        Assert.Equal(-vx, rb.velocity.x, 3);
        Assert.Equal(vy, rb.velocity.y, 3);
        rb.velocity = Vector2.zero; // landed: no second leap from the same wind-up
        Host.Run(0.5f);
        // Vector2 equality allows a 1e-5 difference, so this passes only if no second leap set the
        // velocity during the half second.
        Assert.Equal(Vector2.zero, rb.velocity);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(typeof(ImController), "ImAttack", "FireIm", -2.5f, 1f, true, 4f)]
    [InlineData(typeof(SmController), "SmAttack", "FireSm", -2.5f, 2f, true, 2.1f)]
    [InlineData(typeof(SSmController), "Attack", "FireSSm", -5.5f, 2f, false, 2f)]
    public void Attacker_FiresOnTheEventThenIdles(Type controller, string param, string fire, float dx, float dy, bool hiddenInBlink, float idle)
    {
        Stage();
        // The enemy code comes from the controller name: SmController gives Sm, so the clone
        // looked up is SmAtkObj(Clone), one of the prefabs registered in Stage.
        Enemy e = Add(controller.Name.Replace("Controller", ""), controller, 2);
        string atk = e.enemyType + "AtkObj(Clone)";
        var anim = e.GetComponent<Animator>();
        // The enemy at x 2 must start its attack within 0.5 s of being added.
        Assert.True(Host.RunUntil(() => Attacking(anim, param), 0.5f));
        // t0 marks the start of this attack; the idle time before the next attack is measured from
        // it.
        float t0 = Time.time;
        anim.ResetTrigger(param); // the Animator takes the trigger
        e.isEnemyBlink = true;
        // While the enemy blinks, the fire event is expected to spawn no attack object for Im and
        // Sm, but one for SSm, as hiddenInBlink gives.
        Host.AnimationEvent(e.gameObject, fire);
        Assert.Equal(hiddenInBlink, GameObject.Find(atk) == null);
        Host.Run(0.6f);
        Host.AnimationEvent(e.gameObject, fire);
        // Worked for Im: the object stands at (2 - 2.5, -3.6 + 1, 0) = (-0.5, -2.6, 0), and
        // Vector3 equality allows a 1e-5 difference.
        Assert.Equal(new Vector3(2 + dx, -3.6f + dy, 0), GameObject.Find(atk).transform.position);
        Host.Run(0.6f);
        // Within the next 0.6 s the attack object must be gone and the attack flag or trigger
        // cleared.
        Assert.Null(GameObject.Find(atk));
        Assert.False(Attacking(anim, param));
        Assert.True(Host.RunUntil(() => Attacking(anim, param), 4));
        // The window runs from 0.03 s under to 0.05 s over the row's idle time, for Im 3.97 to
        // 4.05 s after t0.
        Assert.InRange(Time.time - t0, idle - 0.03f, idle + 0.05f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void Wm_RushesAtThePlayerThenRests()
    {
        Stage();
        Enemy e = Add("Wm", typeof(WmController), 8);
        var anim = e.GetComponent<Animator>();
        // Placed at x 8, the Wm must already be rushing after 0.5 s and have moved toward smaller
        // x.
        Host.Run(0.5f);
        Assert.True(anim.GetBool("Attack"));
        Assert.True(e.transform.position.x < 8);
        Assert.True(Host.RunUntil(() => !anim.GetBool("Attack"), 3));
        Host.Frame();
        float x = e.transform.position.x;
        Assert.Equal(2f, x, 2); // one rush of 6 units, not one a step
        Host.Run(1.5f);
        // During the next 1.5 s of rest, the Wm must not move at all.
        Assert.Equal(x, e.transform.position.x);
        // a missed rush does not wait for a down-up: it rushes again after its cooldown and rest
        Assert.True(Host.RunUntil(() => anim.GetBool("Attack"), 3.5f));
    }

    [Theory]
    [InlineData(typeof(HmController))]
    [InlineData(typeof(UmController))]
    [InlineData(typeof(ImController))]
    [InlineData(typeof(SmController))]
    [InlineData(typeof(WmController))]
    public void NotPlaying_EnemyOnlyFacesThePlayer(Type controller)
    {
        Scenes.Stage s = Stage();
        // The code X is used for every row, so only the controller type varies. After
        // EventPlayerStay, the enemy at x -3 must turn to face the player with scale x -1 and must
        // not move.
        Enemy e = Add("X", controller, -3);
        s.controller.EventPlayerStay();
        Host.Run(0.5f);
        Assert.Equal(-1f, e.transform.localScale.x);
        Assert.Equal(-3f, e.transform.position.x);
    }

    [Theory]
    [InlineData(typeof(HmController), "Hm_Down")]
    [InlineData(typeof(UmController), "Um_Down")]
    [InlineData(typeof(ImController), "Im_Down")]
    [InlineData(typeof(SmController), "Sm_Down")]
    [InlineData(typeof(SSmController), "SSm_Down")]
    [InlineData(typeof(WmController), "Wm_Down")]
    public void KickedEnemy_LosesHpBlinksAndGoesDownAtZero(Type controller, string downSound)
    {
        Stage();
        Enemy e = Add("X", controller, -30);
        var sr = e.GetComponent<SpriteRenderer>();
        // enemyHP is set before the first frame. One kick must leave currentHP at 10, taking 10
        // off the 20, and the second kick brings it to 0.
        e.enemyHP = 20;
        Host.Frame();
        Kick(e);
        Host.Frame();
        Assert.Equal(10, e.currentHP);
        // Red marks the blink after a hit; the colour must return to white once isEnemyBlink
        // clears, within one second.
        Assert.Equal(Color.red, sr.color);
        Assert.True(Host.RunUntil(() => !e.isEnemyBlink, 1));
        Assert.Equal(Color.white, sr.color);
        Assert.False(e.newSpawn);
        Kick(e);
        Host.Run(0.6f);
        Assert.Equal(0, e.currentHP);
        Assert.Equal(Color.gray, sr.color);
        // newSpawn stays false while the enemy has HP and turns true when it goes down at 0. At
        // that point the sprite turns gray and the row's down sound plays exactly once.
        Assert.True(e.newSpawn);
        Assert.Equal(1, Scenes.Sound(downSound).playCount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DownEnemy_RestsFiveSecondsThenWalksAgain()
    {
        Stage();
        Enemy e = Add("Hm", typeof(HmController), 9);
        e.enemyHP = 10;
        Host.Frame();
        Kick(e);
        // One kick on 10 HP puts the Hm down, and x is read once newSpawn turns true.
        Assert.True(Host.RunUntil(() => e.newSpawn, 1));
        float x = e.transform.position.x;
        Host.Run(4.8f);
        Assert.Equal(x, e.transform.position.x);
        // The Hm must not move for 4.8 s and must walk toward smaller x within the next 0.5 s, so
        // it gets up between 4.8 and 5.3 s after going down.
        Assert.True(Host.RunUntil(() => e.transform.position.x < x, 0.5f));
        Assert.Equal(10, e.currentHP); // up with its full HP and colour
        Assert.Equal(Color.white, e.GetComponent<SpriteRenderer>().color);
    }

    [Theory]
    [InlineData("PlayerAttack", "Stay", 10, true)]
    [InlineData("Arrow", "Enter", 10, true)]
    [InlineData("Arrow", "Enter", 30, false)]
    public void HmSleep_TakesOneHitBlinksAndDropsAnArrowAtZero(string tag, string phase, int hp, bool drops)
    {
        Stage();
        var go = new GameObject("HmSleep");
        go.transform.position = new Vector3(1, -3.6f, 0);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>();
        var hm = go.AddComponent<HmSleep>();
        hm.enemyHP = hp;
        hm.item_Arrow = Host.Asset("item_Arrow");
        Host.Frame();
        var hit = new GameObject("hit") { tag = tag }; // at (0, 0): the knockback pushes +x
        Host.Trigger(hit, go, phase);
        // The second identical trigger must count for nothing: there is still only one Kick sound
        // and one loss of HP.
        Host.Trigger(hit, go, phase);
        Assert.Equal(1, Scenes.Sound("Kick").playCount);
        // Worked rows: an attack takes 10 and an arrow takes 20. So 10 - 10 = 0 and 10 - 20 = -10
        // both destroy HmSleep and drop the arrow item, while 30 - 20 = 10 keeps it.
        Assert.Equal(hp - (tag == "Arrow" ? 20 : 10), hm.currentHP);
        Assert.Equal(Color.red, go.GetComponent<SpriteRenderer>().color);
        Assert.True(go.GetComponent<Rigidbody2D>().velocity.x > 0);
        Host.Run(0.6f);
        // go == null holds once the object is destroyed, because a destroyed Object compares equal
        // to null.
        Assert.Equal(drops, go == null);
        Assert.Equal(drops, GameObject.Find("item_Arrow(Clone)") != null);
    }

    static GameObject Bubble()
    {
        var b = new GameObject("KmAtkObj");
        b.transform.position = new Vector3(4, -3.6f, 0);
        b.AddComponent<Rigidbody2D>();
        b.AddComponent<BoxCollider2D>();
        // playerLayer is a bit mask with only the Player layer's bit set: 1 shifted left by that
        // layer's number.
        b.AddComponent<KmAtkObj>().playerLayer = 1 << LayerMask.NameToLayer("Player");
        return b;
    }

    [Theory]
    [InlineData(1f, -7f, true)]
    [InlineData(-1f, 7f, false)]
    public void KmBubble_FliesAwayFromKm_AndItsHitPutsAHurtablePlayerDown(float kmScale, float vx, bool hurtable)
    {
        // Km at x 6 is made in the build callback so it exists before the warm-up; its x scale
        // sets the bubble's direction.
        Scenes.Stage s = Stage(() => Scenes.Enemy("Km", 6, "Km").transform.localScale = new Vector3(kmScale, 1, 1));
        GameObject b = Bubble();
        s.controller.isDamege = hurtable;
        Host.Run(1f);
        // After 1 s the bubble, which starts at x 4, is at 4 + vx. That is -3 when Km's scale is 1
        // and 11 when it is -1, so it covers 7 units a second.
        Assert.Equal(4 + vx, b.transform.position.x, 1);
        Host.Trigger(b, s.player);
        Host.Frame();
        // The hit puts the player down only when isDamege is true, and in both cases the bubble
        // must be gone within 0.5 s.
        Assert.Equal(hurtable, s.controller.isDown);
        Host.Run(0.5f);
        Assert.True(b == null);
    }

    [Theory]
    [InlineData("Arrow")]
    [InlineData("PlayerAttack")]
    public void KmBubble_BreaksOnAnArrowOrAttack(string tag)
    {
        Stage(() => Scenes.Enemy("Km", 6, "Km"));
        GameObject b = Bubble();
        Host.Frame();
        // A hit object tagged Arrow or PlayerAttack touching the bubble must destroy it within one
        // frame.
        Host.Trigger(new GameObject("hit") { tag = tag }, b);
        Host.Frame();
        Assert.True(b == null);
    }

    [Fact]
    public void KmBaby_WalksThenFadesOutAfterItsLifeTime()
    {
        Stage();
        GameObject baby = Scenes.Enemy("KmBaby", -5).gameObject;
        baby.AddComponent<KmBabyController>();
        Host.Run(1f);
        // Starting at x -5, the baby must be at -3 after 1 s, having walked 2 units toward larger
        // x.
        Assert.Equal(-3f, baby.transform.position.x, 1);
        Assert.True(baby.GetComponent<Animator>().GetBool("Walk"));
        Host.Run(1.5f);
        // At 2.5 s its alpha must be near half, and by 3.1 s the baby is destroyed.
        Assert.InRange(baby.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
        Host.Run(0.6f);
        Assert.True(baby == null);
    }

    [Fact]
    public void SSmEvent_PansToTheFeedingAndFreesCameraAndPlayer()
    {
        Scenes.Stage s = Stage();
        Transform cam = s.camera.transform;
        // The stage camera starts at x 2.
        Assert.Equal(2f, cam.position.x);
        Enemy ssm = Add("SSm", typeof(SSmController), 25);
        var anim = ssm.GetComponent<Animator>();
        var feed = new GameObject("feed");
        feed.SetActive(false);
        var ev = new GameObject("SSmEvent").AddComponent<SSmEvent>();
        ev.mainCamera = s.camera.GetComponent<Camera>();
        ev.enemyPosition = ssm.transform;
        ev.playerPosition = s.player.transform;
        // Scenes.Set fills the event's feedEnemy field with the inactive feed object.
        Scenes.Set(ev, "feedEnemy", feed);
        Host.Frame();
        // The player touching the event sets the game state to stay, and the camera must have
        // reached x 24 by the time the feed is shown.
        Host.Trigger(s.player, ev.gameObject);
        Assert.Equal("stay", PlayerController.gameState);
        Assert.True(Host.RunUntil(() => feed.activeSelf, 2));
        Assert.Equal(24f, cam.position.x);
        Assert.True(Host.RunUntil(() => anim.GetTrigger("mogomogo"), 2));
        Assert.True(Host.RunUntil(() => !feed.activeSelf, 1));
        // The event must destroy itself within 9 s of the feed hiding, leaving the SSm with a
        // Reset trigger, the camera back at 2 and the state playing.
        Assert.True(Host.RunUntil(() => ev == null, 9));
        Assert.True(anim.GetTrigger("Reset"));
        Assert.Equal(2f, cam.position.x);
        Assert.Equal("playing", PlayerController.gameState);
        s.player.transform.position = new Vector3(5, -3.6f, 0);
        Host.Frame();
        // Moving the player to x 5 puts the camera at 7, so the camera follows the player again.
        Assert.Equal(7f, cam.position.x);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SpwnEnemyEvent_RunsOnce_SpawnsImPansTo320AndBack_ImChaseUntilImStopObj()
    {
        Enemy chaser = null;
        // The chasing Im at x 40 is made in build so it shares the warm-up.
        Scenes.Stage s = Stage(() => chaser = Add("Im", typeof(ImController), 40));
        var stop = new GameObject("ImStopObj").AddComponent<ImStopObj>();
        Transform cam = s.camera.transform;
        AudioSource bark = Scenes.Sound("dog_barking");
        Host.Frame();
        Host.Trigger(s.player, spwn.gameObject);
        Assert.Equal("stay", PlayerController.gameState);
        // The first touch must play the bark once and spawn an Im marked newSpawn at x 30, the
        // CreateManager's x.
        Assert.Equal(1, bark.playCount);
        GameObject im = GameObject.Find("Im(Clone)");
        Assert.Equal(30f, im.transform.position.x);
        Assert.True(im.GetComponent<Enemy>().newSpawn);
        // Renaming the first clone makes the next Find match only a clone spawned later.
        im.name = "first";
        // The camera pans to x 320 within 1.1 s and a second Im appears. Within 2.5 s play
        // resumes, with the camera back at 2 and chasing on.
        Assert.True(Host.RunUntil(() => cam.position.x == 320, 1.1f));
        Assert.True(Host.RunUntil(() => GameObject.Find("Im(Clone)") != null, 3));
        Assert.True(Host.RunUntil(() => PlayerController.gameState == "playing", 2.5f));
        Assert.Equal(2f, cam.position.x);
        Assert.True(spwn.isChasePlayer);
        float x = chaser.transform.position.x;
        Host.Run(0.5f);
        // While chasing, the Im must move more than 0.5 units toward smaller x in 0.5 s.
        Assert.True(chaser.transform.position.x < x - 0.5f);
        chaser.transform.position = new Vector3(10, -3.6f, 0); // in search range too: still speed 2
        Host.Run(0.5f);
        // From x 10 it must reach 9 in 0.5 s, which is 2 units a second.
        Assert.Equal(9f, chaser.transform.position.x, 1);
        chaser.transform.position = new Vector3(40, -3.6f, 0);
        // Touching ImStopObj turns chasing off, and after that the chaser must not move.
        Host.Trigger(stop.gameObject, chaser.gameObject);
        Assert.False(spwn.isChasePlayer);
        x = chaser.transform.position.x;
        Host.Run(0.2f);
        Assert.Equal(x, chaser.transform.position.x);
        // Touching the event a second time does nothing: the state stays playing and the bark is
        // not played again.
        Host.Trigger(s.player, spwn.gameObject);
        Assert.Equal("playing", PlayerController.gameState);
        Assert.Equal(1, bark.playCount);
        Assert.Empty(Host.Errors);
    }
}
