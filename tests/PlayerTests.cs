/*
 * Checks the player in Stage1: health, damage rules, bow, kick, the down state with its recovery
 * meter, and breakable walls. Load sets an optional PlayerPrefs switch and then enters the stage,
 * so the switch is read at start. Near places an Im enemy at a chosen x with a chosen attack power
 * and runs a frame so that its Start has run. Contacts go through Host.Trigger and Host.Collide,
 * and animation events through Host.AnimationEvent, so each test can drive one rule at a time and
 * read the results from Scenes.Last and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// Player health, attacks, down and up, walls.
public class PlayerTests
{
    // Stage1, with a PlayerPrefs switch set before it loads; one frame so Start has run.
    static Scenes.Stage Load(string key = null)
    {
        if (key != null) PlayerPrefs.SetInt(key, 1);
        Scenes.Enter("Stage1");
        return Scenes.Last;
    }

    static Enemy Near(float x = 1, int power = 10)
    {
        Enemy enemy = Scenes.Enemy("Im", x);
        enemy.attackPower = power;
        Host.Frame();
        return enemy;
    }

    /// <summary>
    /// A bare object whose tag is all the player checks, named after the tag.
    /// </summary>
    static GameObject Thing(string tag) => new GameObject(tag + "Obj") { tag = tag };

    /// <summary>
    /// The recovery meter's fill amount, read from the private _image field of the gatya object;
    /// 0.05 a release in normal mode.
    /// </summary>
    static float Meter(Scenes.Stage s) => Scenes.Get<Image>(s.gatya, "_image").fillAmount;

    static Animator Anim(Scenes.Stage s) => s.player.GetComponent<Animator>();

    [Fact]
    public void HitsHurtHealsHealAndZeroHpEndsTheGame()
    {
        Scenes.Fresh();
        var s = Load();
        Enemy im = Near();
        // Worked path from 255 HP: a 10-power contact leaves 245, a 20-power attack object leaves
        // 225 and is destroyed, and a heal item adds 30 to reach 255 and is consumed with one
        // sound.
        Host.Trigger(s.player, im.gameObject);
        Assert.Equal(245, s.hp.currentHP);
        var shot = new GameObject("ImAtkObj");
        shot.AddComponent<EnemyAtkObj>().attackPower = 20;
        Host.Trigger(s.player, shot);
        GameObject heal = Thing("Item_Heal");
        Host.Frame();
        Assert.True(shot == null);
        Assert.Equal(225, s.hp.currentHP);
        Host.Trigger(s.player, heal);
        Host.Frame();
        Assert.Equal(255, s.hp.currentHP);
        Assert.True(heal == null);
        Assert.Equal(1, Scenes.Sound("Item_Heal").playCount);

        // A 300-power contact drives HP to 0, never below, and ends the game; after 0.4 s the
        // game-over UI is shown and the last enemy's code is stored as nearEnemy.
        im.attackPower = 300;
        Host.Trigger(s.player, im.gameObject);
        Assert.Equal(0, s.hp.currentHP);
        Assert.True(PlayerController.isGameOver);
        Host.Run(0.4f);
        Assert.Equal("Im", PlayerPrefs.GetString("nearEnemy"));
        Assert.True(s.gameOverUI.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(false, false, false, 10, 10)]
    [InlineData(true, false, false, 7, 4)]  // easy mode halves, rounding 3.5 to even
    [InlineData(true, false, false, 5, 2)]  // 2.5 to even
    [InlineData(false, true, false, 10, 0)] // a blinking enemy does no harm
    [InlineData(true, false, true, 7, 7)]   // attack objects are not halved
    public void DamageRules(bool easy, bool blink, bool shot, int power, int lost)
    {
        Scenes.Fresh();
        var s = Load(easy ? "isEasyMode" : null);
        GameObject other;
        if (shot) { other = new GameObject("SmAtkObj"); other.AddComponent<EnemyAtkObj>().attackPower = power; }
        else { Enemy e = Near(1, power); e.isEnemyBlink = blink; other = e.gameObject; }
        Host.Trigger(s.player, other);
        Assert.Equal(255 - lost, s.hp.currentHP);
    }

    [Theory]
    [InlineData(31, 21, 10)]
    [InlineData(30, 30, 10)]
    [InlineData(40, 1, 50)] // a hit larger than the HP left does not end the game
    public void InvincibleModeIgnoresHitsAt30HpOrLess(int hp, int after, int power)
    {
        Scenes.Fresh();
        var s = Load("InvincibleMode");
        Enemy im = Near(1, power);
        s.hp.currentHP = hp;
        Host.Trigger(s.player, im.gameObject);
        Assert.Equal(after, s.hp.currentHP);
        Host.AnimationEvent(s.player, "DamagePerTime");
        Host.AnimationEvent(s.player, "slipDamage");
        Assert.Equal(after, s.hp.currentHP);
        Assert.False(PlayerController.isGameOver);
    }

    [Fact]
    public void DamagePerTimeHalvesAndSlipDamageCanEndTheGame()
    {
        Scenes.Fresh();
        var s = Load();
        // After a 7-power hit (248 HP), DamagePerTime takes 3 more (245) and slipDamage takes 2
        // more (243).
        Host.Trigger(s.player, Near(1, 7).gameObject);
        Host.AnimationEvent(s.player, "DamagePerTime");
        Assert.Equal(255 - 7 - 3, s.hp.currentHP);
        Host.AnimationEvent(s.player, "slipDamage");
        Assert.Equal(243, s.hp.currentHP);
        // At 1 HP slipDamage reaches 0 and ends the game like a direct hit.
        s.hp.currentHP = 1;
        Host.AnimationEvent(s.player, "slipDamage");
        Assert.Equal(0, s.hp.currentHP);
        Assert.True(PlayerController.isGameOver);
    }

    [Fact]
    public void HealIgnoredAtFullHpRegenerationAndFrameSprite()
    {
        Scenes.Fresh();
        var s = Load();
        GameObject heal = Thing("Item_Heal");
        // At full HP the heal item is neither consumed nor sounded.
        Host.Trigger(s.player, heal);
        Host.Frame();
        Assert.True(heal != null);
        Assert.Equal(0, Scenes.Sound("Item_Heal").playCount);
        Image frame = GameObject.Find("HPbar_waku").GetComponent<Image>();
        // The HP frame shows sprite 2 at full HP, sprite 0 once HP is below full, and sprite 1
        // while isNowNN is set.
        Assert.Same(s.hp.hpbar_Sprite[2], frame.sprite);
        s.hp.currentHP = 200;
        s.down.isXlater = true;
        Host.Run(3.7f); // one tick every 181 frames: 1 or 2 HP
        Assert.InRange(s.hp.currentHP, 201, 202);
        Assert.Same(s.hp.hpbar_Sprite[0], frame.sprite);
        s.controller.isNowNN = true;
        Host.Frame();
        Assert.Same(s.hp.hpbar_Sprite[1], frame.sprite);
    }

    [Fact]
    public void BowAndDownArrowShootOnThePlayersSide()
    {
        Scenes.Fresh();
        PlayerPrefs.SetInt("PlayerAmmo", 20);
        var s = Load();
        Assert.Equal("20", s.shellLabel.text);
        Host.Press(KeyCode.LeftShift);
        Host.Press(KeyCode.Z);
        Host.Frame();
        Assert.True(Anim(s).GetBool("ArrowAttack"));
        // Facing left (scale x -1) the arrow spawns at (-2.41, 0.31), is mirrored, and ammo drops
        // from 20 to 19.
        s.player.transform.localScale = new Vector3(-1, 1, 1);
        Host.AnimationEvent(s.player, "FireArrow");
        GameObject arrow = GameObject.Find("yumiya(Clone)");
        Assert.Equal(new Vector3(-2.41f, 0.31f, 0), arrow.transform.position);
        Assert.Equal(-1, arrow.transform.localScale.x);
        Assert.Equal(19, PlayerPrefs.GetInt("PlayerAmmo"));

        s.player.transform.localScale = Vector3.one;
        Host.Press(KeyCode.DownArrow);
        Host.Run(0.3f);
        Assert.True(Anim(s).GetBool("UnderAttack"));
        // The downward arrow spawns at (2.61, -1.19) on the facing side, takes ammo to 18, and in
        // one second travels 3 units at -20°, checked through atan2 to two decimals.
        Host.AnimationEvent(s.player, "FireArrowUnder");
        GameObject under = GameObject.Find("yumiyaUnder(Clone)");
        Vector3 from = new Vector3(2.61f, -1.19f, 0);
        Assert.Equal(from, under.transform.position);
        Assert.Equal("18", s.shellLabel.text);
        Host.Run(1);
        Vector3 path = under.transform.position - from;
        Assert.Equal(-20, System.Math.Atan2(path.y, path.x) * 180 / System.Math.PI, 2);
        Assert.Equal(3, path.magnitude, 2);

        Enemy im = Near(5);
        // An arrow that hits an enemy is destroyed, makes the enemy blink and leaves it at 20 HP.
        Host.Collide(under, im.gameObject);
        Host.Frame();
        Assert.True(under == null);
        Assert.True(im.isEnemyBlink);
        Assert.Equal(20, im.currentHP);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ArrowAttackWaits02SecondsBeforeTheNext()
    {
        Scenes.Fresh();
        var s = Load();
        Host.Press(KeyCode.LeftShift);
        Host.Press(KeyCode.Z);
        Host.Frame();
        // Holding Z, the attack flag clears within 0.3 s and is set again within another 0.1 s.
        Assert.True(Host.RunUntil(() => !Anim(s).GetBool("ArrowAttack"), 0.3f));
        Host.Run(0.1f); // Z held: one new attack, not one a frame
        Assert.True(Anim(s).GetBool("ArrowAttack"));
    }

    [Fact]
    public void EmptyBowWithNoArrowsAndItemsRefillTo99()
    {
        Scenes.Fresh();
        PlayerPrefs.SetInt("PlayerAmmo", 0);
        var s = Load();
        Host.Press(KeyCode.LeftShift);
        Host.Press(KeyCode.Z);
        Host.Frame();
        // With 0 ammo both the bow and the downward shot play their empty variants instead of the
        // real attacks.
        Assert.True(Anim(s).GetBool("ArrowAttackNon"));
        Assert.False(Anim(s).GetBool("ArrowAttack"));
        Host.Press(KeyCode.DownArrow);
        Host.Frame();
        Assert.True(Anim(s).GetBool("UnderAttackNon"));
        Assert.False(Anim(s).GetBool("UnderAttack"));

        GameObject item = Thing("Item_Arrow"), second = Thing("Item_Arrow");
        // Two items in contact during the same frame still refill once: ammo is set to 99 rather
        // than increased, and one sound plays.
        Host.Trigger(s.player, item, "Stay");
        Host.Trigger(s.player, second, "Stay");
        Host.Frame();
        Assert.True(item == null);
        Assert.True(second != null); // one item at a time
        Assert.Equal("99", s.shellLabel.text);
        Assert.Equal(99, PlayerPrefs.GetInt("PlayerAmmo"));
        Assert.Equal(1, Scenes.Sound("Item_YumiyaCatch").playCount);
        // With ammo restored, the held downward key now starts the real attack.
        Assert.True(Anim(s).GetBool("UnderAttack"));
    }

    [Fact]
    public void UnlimitedModeShowsTheMarkAndKeepsTheCount()
    {
        Scenes.Fresh();
        PlayerPrefs.SetInt("PlayerAmmo", 20);
        var s = Load("IsMugen");
        // In unlimited mode the ammo label is hidden, the mark is shown and the animator gets
        // mugen; firing spawns the unlimited arrow and leaves the stored 20 unchanged.
        Assert.False(s.shellLabel.gameObject.activeSelf);
        Assert.Equal(1, GameObject.Find("mugen_emoji!").GetComponent<SpriteRenderer>().color.a);
        Assert.True(Anim(s).GetBool("mugen"));
        Host.AnimationEvent(s.player, "FireArrow");
        Assert.NotNull(GameObject.Find("mugenyumiya(Clone)"));
        Assert.Equal(20, PlayerPrefs.GetInt("PlayerAmmo"));
    }

    [Fact]
    public void KickOnTheFacingSideBlinksEnemiesAndGoesAfter02s()
    {
        Scenes.Fresh();
        var s = Load();
        s.player.transform.localScale = new Vector3(-1, 1, 1);
        Host.Press(KeyCode.A);
        Host.Frame();
        Assert.True(Anim(s).GetTrigger("PlayerKick"));
        Host.AnimationEvent(s.player, "FireKick");
        GameObject kick = GameObject.FindWithTag("PlayerAttack");
        // Facing left the kick hitbox appears at (-1.2, -2.6, -5).
        Assert.Equal(new Vector3(-1.2f, -2.6f, -5), kick.transform.position);
        Enemy im = Near(-1);
        Host.Collide(kick, im.gameObject);
        Host.Frame();
        // The kick survives hitting the enemy and is removed 0.2 s after it appeared.
        Assert.Equal(20, im.currentHP);
        Assert.True(kick != null);
        Host.Run(0.2f);
        Assert.True(kick == null);
    }

    [Fact]
    public void HitsPutThePlayerDownAndAFullMeterStandsItUp()
    {
        Scenes.Fresh();
        var s = Load();
        var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
        // Touching the ground layer first makes the player grounded, so the third hit can put it
        // down.
        Host.Collide(s.player, ground);
        Enemy im = Near();
        // Three 10-power hits (255 to 225) put the player down: the meter shows, the body turns
        // static, and a fourth contact does no harm.
        for (int i = 0; i < 3; i++) Host.Trigger(s.player, im.gameObject);
        Host.Frame();
        Assert.True(s.controller.isDown && s.down.isDownNow);
        Assert.True(Anim(s).GetTrigger("Down"));
        Assert.Equal(1, s.gatya.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(RigidbodyType2D.Static, s.player.GetComponent<Rigidbody2D>().bodyType);
        Host.Trigger(s.player, im.gameObject); // no harm while down
        Assert.Equal(225, s.hp.currentHP);

        // Twenty taps at 0.05 each fill the meter to 1.0 and stand the player up; the meter hides
        // a frame later and the hit count starts again at zero.
        for (int i = 0; i < 20; i++) Scenes.Tap(KeyCode.LeftArrow);
        Host.Frame(); // a release counts at the next physics step
        Assert.False(s.controller.isDown || s.down.isDownNow || Anim(s).GetTrigger("Down"));
        Assert.Equal(RigidbodyType2D.Dynamic, s.player.GetComponent<Rigidbody2D>().bodyType);
        Host.Frame();
        Assert.Equal(0, s.gatya.GetComponent<CanvasGroup>().alpha);
        Host.Trigger(s.player, im.gameObject);
        Assert.Equal(215, s.hp.currentHP);
        Assert.False(s.controller.isDown); // hit count reset

        // A new stage counts from 0, and the contact that ends the game does not put the player down.
        Host.Trigger(s.player, im.gameObject);
        Scenes.Enter("Stage2");
        s = Scenes.Last;
        im = Near();
        Host.Trigger(s.player, im.gameObject);
        Host.Trigger(s.player, im.gameObject);
        Assert.False(s.controller.isDown);
        // The 10-power hit from 5 HP would be the third on this stage, yet the game ends instead
        // and the player is not put down.
        s.hp.currentHP = 5;
        Host.Trigger(s.player, im.gameObject);
        Host.Frame();
        Assert.Equal("gameover", PlayerController.gameState);
        Assert.False(s.controller.isDown || Anim(s).GetTrigger("Down"));
    }

    [Theory]
    [InlineData(false, 20)]
    [InlineData(true, 13)]
    public void EachReleaseFillsFiveOrEightInEasyMode(bool easy, int releases)
    {
        Scenes.Fresh();
        var s = Load(easy ? "isEasyMode" : null);
        s.controller.isDown = true;
        // Any arrow key counts as a release. Normal mode fills 0.05 each, so 19 releases reach
        // 0.95 and the 20th reaches 1.0; easy mode fills 0.08, so 12 reach 0.96 and the 13th
        // passes 1.0.
        for (int i = 1; i < releases; i++) Scenes.Tap(KeyCode.UpArrow);
        Assert.True(s.controller.isDown);
        Scenes.Tap(KeyCode.RightArrow);
        Host.Frame();
        Assert.False(s.controller.isDown);
    }

    [Fact]
    public void IdleDrainsTheMeterAndAnEnemysActionLowersIt()
    {
        Scenes.Fresh();
        var s = Load();
        Enemy im = Near();
        im.gatyaHPDec = 15;
        s.controller.isDown = true;
        // Six releases give 0.30; the enemy's action with gatyaHPDec 15 then lowers it to 0.15
        // without harming the player.
        for (int i = 0; i < 6; i++) Scenes.Tap(KeyCode.DownArrow);
        Host.Frame();
        Assert.Equal(0.30f, Meter(s));
        Host.Trigger(s.player, im.gameObject);
        Host.Frame();
        Assert.Equal(0.15f, Meter(s));
        Assert.Equal(255, s.hp.currentHP);
        Host.Press(KeyCode.LeftShift);
        Host.Press(KeyCode.Z);
        // With no releases the meter drains to between 0.01 and 0.14 after 0.4 s and to 0 after
        // another 0.5 s; the held bow keys start no attack while the player is down.
        Host.Run(0.4f);
        Assert.InRange(Meter(s), 0.01f, 0.14f);
        Assert.False(Anim(s).GetBool("StanceAttack") || Anim(s).GetBool("ArrowAttack")); // no attack while down
        Host.Run(0.5f);
        Assert.Equal(0, Meter(s));
    }

    [Fact]
    public void WallLoses10PerMeleeTickAnd20PerArrowOncePerHalfSecondAndBreaksAt0()
    {
        Scenes.Fresh();
        var s = Load();
        WallBreak wall = new GameObject("Wall").AddComponent<WallBreak>();
        Host.Frame();
        Host.AnimationEvent(s.player, "FireKick");
        GameObject kick = GameObject.FindWithTag("PlayerAttack");
        // The kick is fed to the wall each frame until it expires; together with one arrow the
        // wall is left at 40 HP.
        while (kick != null) { Host.Trigger(wall.gameObject, kick, "Stay"); Host.Frame(); }
        Host.Trigger(wall.gameObject, Thing("Arrow"));
        Assert.Equal(40, Scenes.Get<int>(wall, "wallHP"));
        // Two more arrows, each at least 0.5 s apart, take 20 each from 40 to 0; the wall breaks
        // with one rock sound, and the kick sound has played three times.
        for (int i = 0; i < 2; i++)
        {
            Host.Run(0.5f);
            Host.Trigger(wall.gameObject, Thing("Arrow"));
        }
        Host.Frame();
        Assert.True(wall == null);
        Assert.Equal(1, Scenes.Sound("Iwa").playCount);
        Assert.Equal(3, Scenes.Sound("Kick").playCount);
    }
}
