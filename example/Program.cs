// The host's part, in place of the Unity editor's scenes and the player's devices: builds the four scenes
// in code on the stand-ins of stubs/, reads one command a line from standard input, steps frames and
// prints what a player would see. See the README for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;

/// <summary>
/// Static host state lives here for the whole process: scene, actions and types are rebuilt by
/// Build at each scene load, while references survives loads and is cleared only by Start.
/// </summary>
public static class Game
{
    /// <summary>
    /// Layer numbers are bit positions in masks: the ground mask below is 1 &lt;&lt; 6 = 64 and the
    /// enemies' playerMask is 1 &lt;&lt; 7 = 128.
    /// </summary>
    const int GroundLayer = 6, PlayerLayer = 7, EnemyLayer = 8, HitboxLayer = 9;
    /// <summary>
    /// Frame compares the player's animator state, as Play last set it, against these names by
    /// exact string match.
    /// </summary>
    static readonly string[] attackStates = { "Jab", "Chomp", "Headbutt", "Lick" };

    /// <summary>The build index of the scene being played.</summary>
    public static int scene;
    /// <summary>The game scene's input actions, by the command that drives them.</summary>
    public static readonly Dictionary<string, InputAction> actions = new();
    /// <summary>The project-wide input action assets: made once a program start, they outlive the scenes.</summary>
    static readonly Dictionary<string, InputActionReference> references = new();
    /// <summary>The enemy types' assets, in the order of EnemyScriptObj.enemyType.</summary>
    public static EnemyScriptObj[] types;
    /// <summary>
    /// Set by BuildGame; it belongs to the last game scene built, and Frame touches it only while a
    /// Player is live.
    /// </summary>
    static GameObject attackBox;

    public static void Main()
    {
        // Invariant culture makes Status print numbers with a dot as the decimal mark, whatever
        // the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start(0);
        Console.WriteLine(Status());
        // The loop ends at the end of standard input or once a script has called Application.Quit.
        for (string line; !Application.isQuitting && (line = Console.ReadLine()) != null;)
            Console.WriteLine(Do(line));
    }

    /// <summary>Starts the program in the scene with this build index and plays its first frame.</summary>
    public static void Start(int index)
    {
        Application.isQuitting = false;
        // Clearing the references lets a second Start in one process begin with fresh input
        // actions, with no subscribers left from earlier runs.
        references.Clear();
        SceneManager.names = new[] { "MainMenu", "GameScene", "DeathScene", "WinScene" };
        SceneManager.build = Build;
        // LoadScene only marks the scene as pending; EndFrame then runs Build, and Frame gives the
        // new scripts their Start and first Update.
        SceneManager.LoadScene(index);
        Runtime.EndFrame();
        Frame();
    }

    /// <summary>Runs one command, then one frame (wait: that many seconds of frames), and says what is seen.</summary>
    public static string Do(string line)
    {
        // Posted sounds are cleared for each command, so Status lists only those of this command's
        // frames.
        AK.Wwise.Event.posted.Clear();
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing or malformed number throws here, and nothing in Do catches it.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        int frames = 1;
        // An empty or blank line gives null here and falls to the unknown-command reply without a
        // frame.
        switch (words.FirstOrDefault())
        {
            // The when guard makes input commands known only in a scene that registered that
            // action, which only the game scene does; elsewhere they fall to default.
            case "move" or "stick" when actions.ContainsKey(words[0]):
                actions[words[0]].value = new Vector2(Number(1), Number(2));
                break;
            case "attack" or "ftilt" or "dtilt" or "utilt" or "switch" when actions.ContainsKey(words[0]):
                actions[words[0]].Press();
                break;
            case "click":
                // Outside the main menu no manager is found and the command does nothing, but a
                // frame still runs.
                Object.FindFirstObjectByType<MainMenuManager>()?.ButtonAction(int.Parse(words[1]));
                break;
            case "back":
                Object.FindFirstObjectByType<WinDeathSceneManager>()?.BackToMenuBtn();
                break;
            case "event":
                // Every active GameObject has a Transform, so this sends the named message to all
                // components of all active objects.
                foreach (var each in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None)) each.gameObject.SendMessage(words[1]);
                break;
            case "wait":
                // Seconds become frames of Time.deltaTime: wait 1 is 1 / 0.02 = 50 frames, and
                // wait 0.005 rounds 0.25 to 0 frames, leaving only the status.
                frames = (int)MathF.Round(Number(1) / Time.deltaTime);
                break;
            default:
                return $"unknown command in scene {scene}: {line}";
        }
        for (int i = 0; i < frames && !Application.isQuitting; i++) Frame();
        return Status();
    }

    /// <summary>One frame, after the attack clips' part: the attack box is live while an attack state plays.</summary>
    public static void Frame()
    {
        var player = Object.FindFirstObjectByType<Player>();
        // The box is set before Runtime.Step, so this frame's physics step already sees it on or
        // off.
        if (player != null) attackBox.SetActive(attackStates.Contains(player.animator.state));
        Runtime.Step();
    }

    static string Status()
    {
        string seen = $"scene {scene}";
        var player = Object.FindFirstObjectByType<Player>();
        if (player != null)
        {
            var at = player.transform.position;
            seen += $" | player x={at.x:0.00} y={at.y:0.00} health={player.Health:0.0}/{player.maxHealth} speed={player.moveSpeed}"
                + $" damage={player.damage} atkSpeed={player.atkSpeed:0.0} mode={(player.eatToGrow ? "eat-to-grow" : "heal")}"
                + $" anim={player.animator.state} bar={Object.FindFirstObjectByType<Image>().fillAmount:0.00} | enemies:"
                + string.Concat(Object.FindObjectsByType<Enemy>(FindObjectsSortMode.None).Select(e => $" {e.enemyData.type}@{e.transform.position.x:0.00}"))
                + $" | power-ups shown: {Object.FindObjectsByType<RawImage>(FindObjectsSortMode.None).Length}"
                + $" | camera x={Object.FindFirstObjectByType<Camera>().transform.position.x:0.00}";
        }
        var menu = Object.FindFirstObjectByType<MainMenuManager>();
        if (menu != null)
            seen += $" | triggers: {string.Join(",", Object.FindFirstObjectByType<Canvas>().GetComponent<Animator>().triggers)} | panels on:"
                + (menu.optScreen.activeSelf ? " options" : "") + (menu.credScreen.activeSelf ? " credits" : "") + (menu.eggBut.activeSelf ? " egg" : "");
        var video = Object.FindFirstObjectByType<VideoPlayer>();
        if (video != null)
            seen += $" | video {(video.isPlaying ? "playing" : "stopped")}, audio {video.audioOutputMode}"
                + (video.IsAudioTrackEnabled(0) && video.GetTargetAudioSource(0) != null ? " track 0 to its AudioSource" : "");
        // Posts are grouped by event name and object name; two playFootstep posts on Player read
        // as playFootstep@Player x2.
        seen += " | sounds:" + string.Concat(AK.Wwise.Event.posted.GroupBy(e => $"{e.name}@{e.on.name}")
            .Select(same => same.Count() > 1 ? $" {same.Key} x{same.Count()}" : $" {same.Key}"));
        return Application.isQuitting ? seen + " | the application quits" : seen;
    }

    /// <summary>The scene builder: builds the scene with this build index, as the editor's scenes hold it.</summary>
    static void Build(int index)
    {
        scene = index;
        // Clearing actions turns the old scene's input commands into unknown ones until the new
        // scene registers its own.
        actions.Clear();
        if (index == 0)
        {
            var canvas = Make("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<Animator>();
            var menu = Make("MainMenuManager").AddComponent<MainMenuManager>();
            menu.optScreen = Make("OptionsPanel", canvas, active: false);
            menu.credScreen = Make("CreditsPanel", canvas, active: false);
            menu.eggBut = Make("EggButton", canvas, active: false);
            var burger = Make("Burger");
            burger.AddComponent<SpriteRenderer>();
            // Taken out of the scene, the burger serves only as the template that closeGame is
            // given.
            Runtime.MakePrefab(burger);
            Make("GameCloser").AddComponent<closeGame>().burger = burger;
            Make("MenuVideo").AddComponent<VideoPlayer>();
        }
        else if (index == 1)
        {
            BuildGame();
        }
        else
        {
            // Any index from 2 up lands here: only index 2 adds the death video, and every such
            // scene gets the back-to-menu manager.
            if (index == 2)
            {
                var video = Make("DeathVideo").AddComponent<kys>();
                video.videoPlayer = video.gameObject.AddComponent<VideoPlayer>();
                video.audioSource = video.gameObject.AddComponent<AudioSource>();
            }
            Make("SceneManager").AddComponent<WinDeathSceneManager>();
        }
    }

    static void BuildGame()
    {
        // A box of height 1 centred at y -0.5 puts the ground's top surface at y 0.
        var ground = Make("Ground", y: -0.5f);
        ground.layer = GroundLayer;
        Box(ground, 1000, 1, 0);

        var canvas = Make("Canvas");
        canvas.AddComponent<Canvas>();
        var healthBar = Make("HealthBar", canvas);
        healthBar.AddComponent<Image>();

        var body = Make("Player");
        body.layer = PlayerLayer;
        var rb = body.AddComponent<Rigidbody2D>();
        body.AddComponent<SpriteRenderer>();
        // An offset of 0.5 on a 1-unit box makes it span y 0 to 1 above the object's origin, so
        // the player stands with its origin on the ground.
        Box(body, 1, 1, 0.5f);
        // Placed one unit ahead and half a unit up on the Model child, and inactive until Frame
        // turns it on during an attack state.
        attackBox = Make("AttackBox", Make("Model", body), 1, 0.5f, active: false);
        attackBox.tag = "PlayerDamageBox";
        Box(attackBox, 1.5f, 1, 0, trigger: true);
        var player = body.AddComponent<Player>();
        player.animName = body.AddComponent<AnimNames>();
        player.animator = body.AddComponent<Animator>();
        player.health = player.maxHealth = 100;
        player.damage = 10;
        player.atkSpeed = 1;
        player.moveSpeed = 5;
        Set(player, ("gravity", 5f), ("rb", rb), ("whatIsGround", (LayerMask)(1 << GroundLayer)), ("inputTolerance", 0.5f),
            ("healthDepletionSpeed", 2f), ("healthBar", healthBar), ("maintain", Make("MaintainPanel", canvas)),
            ("powerUpUi", Make("PowerUpPanel", canvas)));
        foreach (var (field, command) in new[] { ("moveAction", "move"), ("generalAttack", "attack"), ("fTiltPC", "ftilt"),
                     ("dTiltPC", "dtilt"), ("uTiltPC", "utilt"), ("gamepadTilts", "stick"), ("switchMode", "switch") })
        {
            // Reusing the reference keeps the same InputAction across scene loads within one
            // Start, so actions maps each command to what the new Player is given.
            var reference = references.TryGetValue(command, out var made) ? made : references[command] = new InputActionReference();
            Set(player, (field, reference));
            actions[command] = reference.action;
        }

        var audio = Make("AudioManager").AddComponent<AudioManager>();
        // Each AudioEvent name must be a field of AudioManager; otherwise GetField gives null and
        // SetValue throws.
        foreach (var sound in Enum.GetValues<AudioEvent>()) Set(audio, (sound.ToString(), new AK.Wwise.Event { Name = sound.ToString() }));

        var camera = Make("Main Camera", y: 3).AddComponent<Camera>();
        Set(camera, ("player", body.transform), ("startSpeed", 10f));

        var icon = Make("PowerUpIcon");
        icon.AddComponent<RawImage>();
        icon.AddComponent<Animator>();
        icon.AddComponent<destroySelf>();
        Runtime.MakePrefab(icon);

        var enemyCopy = Make("EnemyParent");
        var enemy = Make("Enemy", enemyCopy);
        enemy.layer = EnemyLayer;
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<Rigidbody2D>();
        Box(enemy, 1, 1, 0.5f);
        enemy.AddComponent<Enemy>().powerUpObj = icon;
        var hitbox = Make("EnemyHitbox", enemyCopy);
        hitbox.layer = HitboxLayer;
        hitbox.tag = "EnemyDamageBox";
        Box(hitbox, 2, 2, 0, trigger: true);
        hitbox.AddComponent<EnemyHitbox>();
        Runtime.MakePrefab(enemyCopy);

        // Stats grow with the type's index i: damage is 5 + 5i and walkSpeed 2 + 0.5i, so the
        // third type has damage 15 and walkSpeed 3.
        types = Enum.GetValues<EnemyScriptObj.enemyType>().Select((type, i) => new EnemyScriptObj
        {
            name = type.ToString(), type = type, health = 20, damage = 5 + 5 * i, walkSpeed = 2 + 0.5f * i, attackSpeed = 1,
            playerMask = 1 << PlayerLayer, sprite = new Sprite { name = $"{type}Sprite" }, powerUpSprite = new Texture2D { name = $"{type}Icon" }
        }).ToArray();

        // Waves 1-5 bring one enemy of each type in turn, waves 6-10 two.
        var waveManager = Make("WaveManager", x: 12).AddComponent<WaveManager>();
        for (int k = 1; k <= 10; k++)
            Set(waveManager, ($"wave{k}", Enumerable.Range(k - 1, k <= 5 ? 1 : 2).Select(i => types[i % 5]).ToList()));
        waveManager.enemyCopy = enemyCopy;
        waveManager.camera = camera;
        waveManager.timeBetweenEnemySpawns = 1;
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.transform.localPosition = new Vector3(x, y, 0);
        made.SetActive(active);
        return made;
    }

    static void Box(GameObject on, float width, float height, float offsetY, bool trigger = false)
    {
        var box = on.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.offset = new Vector2(0, offsetY);
        box.isTrigger = trigger;
    }

    /// <summary>Sets a script's fields by name, private or not, as the inspector does.</summary>
    public static void Set(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
