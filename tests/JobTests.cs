/*
 * Runs the game's own scenes and scripts under xunit and checks, job by job, what a player would
 * see and hear. Each test loads a scene with Game.Start and advances it with Game.Frame or with
 * Game.Do commands such as click, move, attack and wait. It then looks up components with the
 * engine's find calls and asserts on their fields, on animator states and on the sound events
 * collected in AK.Wwise.Event.posted. The helpers above the tests set up the common cases:
 * StartQuiet gives an empty arena, Near places the first wave's enemy, NextEnemy waits for the
 * next spawn, and Kill ends an enemy through its health field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;
using Type = EnemyScriptObj.enemyType;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of shared/JOBS.md, through the scenes and input of example/.</summary>
public class JobTests
{
    /// <summary>
    /// FindFirstObjectByType gives null when nothing matches, so Find&lt;Enemy&gt;() also serves as
    /// the "no enemy yet" check in NextEnemy.
    /// </summary>
    static T Find<T>() where T : Component => Object.FindFirstObjectByType<T>();
    static Enemy[] Enemies => Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None);
    static Player player => Find<Player>();
    static Vector3 At => player.transform.position;
    /// <summary>
    /// stopFootstep is filtered out so that checks such as Equal(new[] { sound }, Sounds) see only
    /// the event a command caused; the walk test counts stopFootstep on its own through posted. The
    /// Assert.Empty checks after a wait expect the log to hold only events posted since the last
    /// command.
    /// </summary>
    static List<string> Sounds => AK.Wwise.Event.posted.Select(posted => posted.name).Where(name => name != "stopFootstep").ToList();

    /// <summary>The game scene with its waves and first enemy switched off.</summary>
    static void StartQuiet()
    {
        Game.Start(1);
        Find<WaveManager>().gameObject.SetActive(false);
        // The enemy's parent is switched off rather than the enemy itself, so its hitbox, which
        // the tests find as the parent's child 1, goes quiet too.
        Find<Enemy>().transform.parent.gameObject.SetActive(false);
    }

    /// <summary>The game scene with wave 1's enemy (Milk), started, moved to x.</summary>
    static Enemy Near(float x)
    {
        Game.Start(1);
        // The enemy test below expects the enemy's sprite to come from its data after this same
        // frame, so the enemy has taken its data before it is moved.
        Game.Frame();
        Find<Enemy>().transform.position = new Vector3(x, 0, 0);
        return Find<Enemy>();
    }

    static Enemy NextEnemy()
    {
        // Waits at most 500 frames for any enemy, then runs one more frame so that it has taken
        // its data before the caller reads enemyData. If no enemy appears, null comes back and the
        // caller's first use of it fails.
        for (int i = 0; i < 500 && Find<Enemy>() == null; i++) Game.Frame();
        Game.Frame();
        return Find<Enemy>();
    }

    /// <summary>
    /// The enemy's health is a private field, unlike the player's public Health, so it is read by
    /// reflection. The name must match the one Kill writes through Game.Set.
    /// </summary>
    static float Health(Enemy enemy) => (float)typeof(Enemy).GetField("health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(enemy);

    static void Kill(Enemy enemy)
    {
        Game.Set(enemy, ("health", 0f));
        // The single frame lets the enemy react to zero health; the kill tests expect rewards and
        // removal to show after it.
        Game.Frame();
    }

    [Fact]
    public void MainMenuButtons()
    {
        Game.Start(0);
        var menu = Find<MainMenuManager>();
        // triggers records the trigger names the menu's animator receives, in order, and is
        // checked in full further down.
        var triggers = Find<Canvas>().GetComponent<Animator>().triggers;
        Game.Do("click 4");
        Assert.Equal(new[] { false, true, true }, new[] { menu.optScreen.activeSelf, menu.credScreen.activeSelf, menu.eggBut.activeSelf });
        Game.Do("click 1");
        Assert.Equal(new[] { true, false, false }, new[] { menu.optScreen.activeSelf, menu.credScreen.activeSelf, menu.eggBut.activeSelf });
        Game.Do("click 6");
        Game.Do("click 3");
        Game.Do("click 5");
        Assert.Equal(new[] { "Options", "Options", "LeaveOptions", "egg" }, triggers);
        Assert.Equal(new[] { true, false, false }, new[] { menu.optScreen.activeSelf, menu.credScreen.activeSelf, menu.eggBut.activeSelf });
        Assert.False(Application.isQuitting);
        Game.Do("click 2");
        Assert.True(Application.isQuitting);
        // After the quit click the menu is loaded again, so the click that starts scene 1 runs on
        // a fresh menu.
        Game.Start(0);
        Game.Do("click 0");
        Assert.Equal(1, Game.scene);
    }

    [Fact]
    public void BackToMenuFromDeathAndWin()
    {
        foreach (int scene in new[] { 2, 3 })
        {
            Game.Start(scene);
            Game.Do("back");
            Assert.Equal(0, Game.scene);
        }
    }

    [Fact]
    public void WalkMovesFlipsPostsFootstepsAndFalls()
    {
        StartQuiet();
        Game.Do("move 1 0");
        Assert.Equal(new[] { "playFootstep" }, Sounds);
        Game.Do("wait 1");
        Assert.Equal(5.1f, At.x, 3);
        Assert.Equal("PlayerWalk", player.animator.state);
        Assert.Empty(Sounds);
        Game.Do("move -1 0");
        Assert.Equal(5f, At.x, 3);
        // A negative x scale is how the test sees the player facing left.
        Assert.True(player.transform.localScale.x < 0);
        Game.Do("move 0 0");
        Game.Do("wait 0.1");
        Assert.Equal("Idle", player.animator.state);
        Assert.Equal(5, AK.Wwise.Event.posted.Count(posted => posted.name == "stopFootstep"));
        // Teleporting the player above the ground checks both the fall and the landing back at y
        // 0.
        player.transform.position = new Vector3(0, 3, 0);
        Game.Do("wait 0.02");
        Assert.Equal(2.9f, At.y, 2);
        Game.Do("wait 2");
        Assert.Equal(0f, At.y);
    }

    [Fact]
    public void EachAttackPlaysItsStateAndSoundForHalfASecondOneAtATime()
    {
        StartQuiet();
        // Each row gives the commands that start an attack, the animator state and the one sound
        // expected. The "move x y;attack" rows choose the attack from the held direction, for
        // example up plus attack gives Headbutt, while the tilt and stick rows need no attack
        // command.
        foreach (var (input, state, sound) in new[]
                 {
                     ("move 0 0;attack", "Chomp", "playMeatyChomp"), ("move 1 0;attack", "Jab", "playWhoosh"),
                     ("move 0 1;attack", "Headbutt", "playBoing"), ("move 0 -1;attack", "Lick", "playLick"),
                     ("ftilt", "Jab", "playWhoosh"), ("utilt", "Headbutt", "playBoing"), ("dtilt", "Lick", "playLick"),
                     ("stick 1 0", "Jab", "playWhoosh"), ("stick 0 1", "Headbutt", "playBoing"), ("stick 0 -1", "Lick", "playLick")
                 })
        {
            foreach (var command in input.Split(';')) Game.Do(command);
            Assert.Equal(state, player.animator.state);
            Assert.Equal(new[] { sound }, Sounds);
            Assert.Equal(player.atkSpeed, player.animator.GetFloat("atkSpeed"));
            Game.Do("stick 0 0");
            // A different tilt is pressed mid-attack; Lick rows use utilt because dtilt would mean
            // Lick again. The checks after it expect the running attack to carry on with no new
            // sound.
            Game.Do(state == "Lick" ? "utilt" : "dtilt");
            // 0.4 s in, the attack must still be playing, and 0.1 s later the player must be Idle,
            // so each attack lasts about half a second.
            Game.Do("wait 0.4");
            Assert.Equal(state, player.animator.state);
            Assert.Empty(Sounds);
            Game.Do("move 0 0");
            Game.Do("wait 0.1");
            Assert.Equal("Idle", player.animator.state);
        }
    }

    [Fact]
    public void HealthDrainsIntoTheBarAndDeathLoadsSceneTwo()
    {
        StartQuiet();
        Game.Do("wait 1");
        Assert.Equal(97.96f, player.Health, 2);
        Assert.Equal(player.Health / player.maxHealth, Find<Image>().fillAmount);
        player.Health = 0.1f;
        Game.Do("wait 0.1");
        Assert.Equal(0f, player.Health);
        Assert.Equal("Death", player.animator.state);
        Assert.Equal(1, Game.scene);
        Game.Do("wait 0.5");
        Assert.Equal(2, Game.scene);
    }

    [Fact]
    public void SwitchTogglesEatToGrowAndItsPanel()
    {
        StartQuiet();
        var canvas = Find<Canvas>().transform;
        // The test takes canvas child 1 to be the maintain panel and child 2 the power-up panel,
        // so reordering them in the scene breaks it.
        GameObject maintain = canvas.GetChild(1).gameObject, powerUps = canvas.GetChild(2).gameObject;
        Assert.True(maintain.activeSelf && !powerUps.activeSelf);
        Game.Do("switch");
        Assert.True(player.eatToGrow && !maintain.activeSelf && powerUps.activeSelf);
        Game.Do("switch");
        Assert.True(!player.eatToGrow && maintain.activeSelf && !powerUps.activeSelf);
    }

    [Fact]
    public void EnemyTakesItsDataChasesFacesAndAttacksWithinFiveUnits()
    {
        Game.Start(1);
        Game.Frame();
        var enemy = Find<Enemy>();
        var hitbox = enemy.transform.parent.GetChild(1).gameObject;
        Assert.Same(Game.types[0].sprite, enemy.GetComponent<SpriteRenderer>().sprite);
        Game.Do("wait 1");
        // The enemy starts at x 12 and walks toward the player, so it is expected walkSpeed × 1.02
        // units further left. Facing left must show in both isFlipped and flipX.
        Assert.Equal(12 - Game.types[0].walkSpeed * 1.02f, enemy.transform.position.x, 2);
        Assert.True(enemy.isFlipped && enemy.GetComponent<SpriteRenderer>().flipX);
        Assert.False(hitbox.activeSelf);
        // With walkSpeed zeroed, the enemy stays at x 4, within five units of the player, so its
        // attack cycle can be timed.
        Game.Set(enemy, ("walkSpeed", 0f));
        enemy.transform.position = new Vector3(4, 0, 0);
        Game.Do("wait 0.04");
        Assert.True(hitbox.activeSelf);
        // The hitbox sits 1.5 up and 1.5 to the left of the enemy, on the side it faces.
        Assert.Equal(enemy.transform.position + new Vector3(-1.5f, 1.5f, 0), hitbox.transform.position);
        // Summing the waits: the hitbox is on at 0.04 s, off by 0.54 s, still off at 1.44 s and on
        // again by 1.64 s, so it shows briefly once per attack with a pause between attacks.
        Game.Do("wait 0.5");
        Assert.False(hitbox.activeSelf);
        Game.Do("wait 0.9");
        Assert.False(hitbox.activeSelf);
        Game.Do("wait 0.2");
        Assert.True(hitbox.activeSelf);
    }

    [Fact]
    public void PlayerIsHitForTheEnemysDamageAndKnockedBackUnlessAttacking()
    {
        // The enemy at x 2.5 attacks. The player is attacking when the first hit lands, so it
        // takes damage but keeps moveSpeed 5 and is not knocked back.
        Near(2.5f);
        Game.Do("attack");
        float health = player.Health;
        Game.Do("wait 0.1");
        Assert.Equal(health - Game.types[0].damage - 0.2f, player.Health, 2);
        Assert.Equal(5, player.moveSpeed);
        Game.Do("wait 0.6");
        float x = At.x;
        // Steps one frame at a time until moveSpeed drops to 0, keeping the health from before
        // each frame. The next check therefore sees only the frame in which the second hit landed.
        // The 100 frames are just a cap.
        for (int i = 0; i < 100 && player.moveSpeed > 0; i++)
        {
            health = player.Health;
            Game.Frame();
        }
        Assert.Equal(health - Game.types[0].damage - 0.04f, player.Health, 2);
        Game.Do("wait 0.2");
        // Knockback must push the player toward negative x, away from the enemy, and moveSpeed
        // must be back to 5 after the next 0.4 s.
        Assert.True(At.x < x);
        Game.Do("wait 0.4");
        Assert.Equal(5, player.moveSpeed);
    }

    [Fact]
    public void EnemyIsHitForPlayerDamageKnockedBackAndDiesWithItsHitboxAndParent()
    {
        var enemy = Near(1.2f);
        var parent = enemy.transform.parent.gameObject;
        var hitbox = parent.transform.GetChild(1).gameObject;
        Game.Do("ftilt");
        // The test expects the enemy to start at 20 health, so one ftilt leaves 20 minus
        // player.damage.
        Assert.Equal(20 - player.damage, Health(enemy));
        Assert.Contains(("playPunch", enemy.gameObject), AK.Wwise.Event.posted);
        float x = enemy.transform.position.x;
        Game.Do("wait 0.2");
        Assert.True(enemy.transform.position.x > x);
        Game.Do("wait 0.5");
        Game.Do("attack");
        Assert.DoesNotContain("playPunch", Sounds);
        // Unity's == null is true for a destroyed object, so this line checks that the enemy, its
        // hitbox and their parent are all gone.
        Assert.True(enemy == null && hitbox == null && parent == null);
    }

    [Fact]
    public void KilledEnemyHealsOrGivesItsTypesPowerUp()
    {
        Game.Start(1);
        Game.Do("switch");
        // With eatToGrow on, each kill must raise one stat. Enum.GetValues gives the types in
        // declared order, and the test expects the waves to send them in that same order.
        foreach (var type in Enum.GetValues<Type>())
        {
            var enemy = NextEnemy();
            Assert.Equal(type, enemy.enemyData.type);
            var before = new[] { player.maxHealth, player.moveSpeed, player.damage, player.atkSpeed };
            Kill(enemy);
            // For a Cake kill the gains are {0, 2, 0, 0}: moveSpeed rises by 2 while maxHealth,
            // damage and atkSpeed stay the same.
            var gain = new[] { type == Type.Milk ? 25 : 0, type == Type.Cake ? 2 : 0, type == Type.Spinach ? 5 : 0, type == Type.EnergyDrink ? 0.1f : 0 };
            Assert.Equal(before.Zip(gain, (stat, plus) => stat + plus), new[] { player.maxHealth, player.moveSpeed, player.damage, player.atkSpeed });
            var icon = Object.FindObjectsByType<RawImage>(FindObjectsSortMode.None).Last();
            Assert.Same(Game.types[(int)type].powerUpSprite, icon.texture);
            Assert.Same(Find<Canvas>().transform, icon.transform.parent);
            // The new icon's animator must have received only the powerUp trigger.
            Assert.Equal(new[] { "powerUp" }, icon.GetComponent<Animator>().triggers);
        }
        Game.Do("switch");
        var healer = NextEnemy();
        // With eatToGrow off again, a kill heals: from 50 the expected health is 84.96. At full
        // health, a kill must not push health above maxHealth.
        player.Health = 50;
        Kill(healer);
        Assert.Equal(84.96f, player.Health, 2);
        player.Health = player.maxHealth;
        Kill(NextEnemy());
        Assert.Equal(player.maxHealth, player.Health);
    }

    [Fact]
    public void TenWavesSpawnInOrderThenTheWinSceneLoads()
    {
        Game.Start(1);
        var manager = Find<WaveManager>();
        var camera = Find<Camera>();
        for (int wave = 1; wave <= 9; wave++)
        {
            // Each wave is read by reflection from WaveManager's public field named wave1 to
            // wave9. For each wave the loop checks spawn order, the spawn position at the manager
            // and the camera's waveActive flag.
            var expected = (List<EnemyScriptObj>)typeof(WaveManager).GetField($"wave{wave}").GetValue(manager);
            Assert.Equal(1, Game.scene);
            Assert.Same(expected[0], Enemies.Single().enemyData);
            Assert.Equal(manager.transform.position, Enemies[0].transform.position);
            Assert.True(camera.waveActive);
            if (expected.Count > 1)
            {
                Game.Do("wait 0.9");
                Assert.Single(Enemies);
                // Wave 6's first enemy goes before its second is in: the next wave waits for that one.
                if (wave == 6) Kill(Enemies[0]);
                Game.Do("wait 0.2");
                Assert.Same(expected[1], Enemies.Last().enemyData);
                Assert.Equal(wave == 6 ? 1 : 2, Enemies.Length);
            }
            // The wave's enemies are set to zero health with frames on either side, so they die
            // and the next wave's first enemy is in place for the next pass. After wave 9, the win
            // scene (index 3) must be loaded.
            Game.Frame();
            foreach (var enemy in Enemies) Game.Set(enemy, ("health", 0f));
            Game.Frame();
            Game.Frame();
        }
        Assert.Equal(3, Game.scene);
        // A new game from the menu: only its own player answers the actions.
        Game.Do("back");
        Game.Do("click 0");
        Game.Frame();
        Game.Do("attack");
        Assert.Equal(new[] { "playMeatyChomp" }, Sounds);
    }

    [Fact]
    public void CameraFollowsHoldsDuringAWaveThenEasesToThePlayer()
    {
        StartQuiet();
        var camera = Find<Camera>();
        // waveActive is set directly so that the camera's two modes can be checked without waves
        // running.
        camera.waveActive = false;
        Game.Do("move 1 0");
        Game.Do("wait 0.5");
        Assert.Equal(At.x, camera.transform.position.x);
        camera.waveActive = true;
        float held = camera.transform.position.x;
        Game.Do("wait 0.5");
        Assert.Equal(held, camera.transform.position.x);
        camera.waveActive = false;
        Game.Do("move 0 0");
        // A frame after being released, the camera must lie strictly between its held spot and the
        // player, easing rather than jumping. Three seconds later it must have caught up.
        Assert.InRange(camera.transform.position.x, held + 0.001f, At.x - 0.001f);
        Game.Do("wait 3");
        Assert.Equal(At.x, camera.transform.position.x);
    }

    [Fact]
    public void AudioManagerPostsEachEventOnItsSourceAndStaysTheOnlyOne()
    {
        Game.Start(1);
        var manager = AudioManager.instance;
        var source = new GameObject("Source");
        foreach (var sound in Enum.GetValues<AudioEvent>())
        {
            AK.Wwise.Event.posted.Clear();
            manager.PlayAudio(sound, source);
            // Each AudioEvent value must post exactly one event, named after the value, on the
            // object passed in.
            Assert.Equal((sound.ToString(), source), AK.Wwise.Event.posted.Single());
        }
        var second = new GameObject("Second");
        // A second AudioManager must destroy itself on its first frame and leave instance
        // unchanged.
        second.AddComponent<AudioManager>();
        Game.Frame();
        Assert.Same(manager, AudioManager.instance);
        Assert.True(second == null);
        // With playBoing set to null, PlayAudio for that event must post nothing.
        Game.Set(manager, ("playBoing", null));
        AK.Wwise.Event.posted.Clear();
        manager.PlayAudio(AudioEvent.playBoing, source);
        Assert.Empty(AK.Wwise.Event.posted);
    }

    [Fact]
    public void MenuEventsPlayTheVideoAndQuitWithFiveHundredBurgers()
    {
        Game.Start(0);
        Game.Do("event vid");
        Assert.True(Find<VideoPlayer>().isPlaying);
        Game.Do("event KillTheGame");
        // KillTheGame must leave 500 sprite renderers in the scene and also start quitting.
        Assert.Equal(500, Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None).Length);
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void DeathVideoPlaysWithTrackZeroOnItsAudioSource()
    {
        Game.Start(2);
        var video = Find<VideoPlayer>();
        Assert.True(video.isPlaying);
        Assert.Equal(VideoAudioOutputMode.AudioSource, video.audioOutputMode);
        Assert.True(video.IsAudioTrackEnabled(0));
        Assert.Same(video.GetComponent<AudioSource>(), video.GetTargetAudioSource(0));
    }

    [Fact]
    public void DestroySelfRemovesThePowerUpIconAtTheFramesEnd()
    {
        Game.Start(1);
        Game.Do("switch");
        Kill(NextEnemy());
        var icon = Find<RawImage>().gameObject;
        icon.SendMessage("DestroySelf");
        // Unity's Destroy takes effect at the end of the frame, so the icon still exists right
        // after the message and is gone only after Game.Frame.
        Assert.True(icon != null);
        Game.Frame();
        Assert.True(icon == null);
    }
}
