// The host's part: what the Unity editor's scenes and prefabs, Mirror's network manager, the
// Input System and the physics engine would do, driven by one typed command a line.
using System;
using System.Collections.Generic;
using System.Linq;
using GarnoLio.LowPolyFencePack;
using Mirror;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/**
 * This class builds the scenes and the bomb prefab, and turns each command into the engine's call.
 */
public static class Program
{
    /// <summary>
    /// The bomb prefab: built in Start and taken out of GameObject.scene, so Find,
    /// FindObjectsOfType and each frame pass it by and LoadScene never destroys it. Every player's
    /// Switcher gets this same object.
    /// </summary>
    static GameObject bomb;
    /// <summary>
    /// Player and collider pairs that overlap, kept by the enter and exit commands so that wait can
    /// send OnTriggerStay for each pair on every frame.
    /// </summary>
    static readonly List<(GameObject player, Collider trigger)> triggers = new List<(GameObject, Collider)>();

    /// <summary>
    /// Reads one command a line until input ends or a script calls Application.Quit.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (!Application.quit && (line = Console.ReadLine()) != null)
            Command(line);
    }

    /** A fresh start: the bomb prefab, the scene builders, then the start screen. */
    public static void Start()
    {
        // Start can run again in the same process, as each test does, so all shared static state
        // is reset first: scene objects, connections, trigger pairs, the quit flag and the cursor.
        GameObject.scene.Clear();
        NetworkServer.Listen();
        triggers.Clear();
        Application.quit = false;
        Cursor.visible = true;
        bomb = new GameObject("Bombe") { tag = "Bombe" };
        // The constructor has just put it into the scene; removing it at once leaves it as an
        // asset that only Instantiate brings in, as "Bombe(Clone)".
        GameObject.scene.Remove(bomb);
        var bombAudio = bomb.AddComponent<AudioController>();
        // Reuses the bomb's first AudioSource if it already has one, or else adds one, and gives
        // it the tick clip.
        bombAudio.sourceBomb = Source(bomb, "tick", bomb.GetComponent<AudioSource>());
        bombAudio.sourceExplosion = Source(bomb, null);
        bombAudio.clips = Clips("tick", "explosion", "warning", "collide");
        bomb.AddComponent<BombController>().control = bombAudio;
        // LoadScene calls these builders after it has destroyed every object not marked with
        // DontDestroyOnLoad.
        SceneManager.builders["StartScreen"] = StartScreen;
        SceneManager.builders["AudioOnlyMap"] = AudioOnlyMap;
        SceneManager.LoadScene("StartScreen");
    }

    static void StartScreen()
    {
        var manager = new GameObject("NetManager");
        manager.AddComponent<GameManagerScript>();
        // Kept, so loading the map does not destroy the manager or its list of players.
        UnityEngine.Object.DontDestroyOnLoad(manager);
        MainCamera();
        // Each button gets its own AudioSource with the "click" clip, plus a ButtonHandler that
        // Command calls on "click Start" or "click Quit".
        foreach (var name in new[] { "Start", "Quit" })
            Source(new GameObject(name), "click").gameObject.AddComponent<ButtonHandler>();
    }

    /** The walls and the house stand on the line from the radio to the scene camera. */
    static void AudioOnlyMap()
    {
        // Camera at z -20, wall at 0, house at 10 and radio at 20: both colliders lie on the
        // 40-unit segment from camera to radio, and a radius-1 collider is hit by
        // Physics.RaycastAll only when the ray passes within 1 unit without starting inside it.
        MainCamera().transform.position = new Vector3(0, 0, -20);
        // HUD objects that scripts look up by name; Show prints each one whose text is not empty.
        foreach (var name in new[] { "PlayerText", "Timer", "WinnerText", "StatsEnd" })
            new GameObject(name).AddComponent<Text>();
        // Both start hidden, and Show reports them as off until a script enables them.
        new GameObject("bombimage").AddComponent<RawImage>().enabled = false;
        new GameObject("PanelBack").AddComponent<Image>().enabled = false;
        // Command calls this button's MainMenu only while its Button component is enabled.
        var exit = new GameObject("Exit");
        exit.AddComponent<Image>();
        exit.AddComponent<Button>();
        exit.AddComponent<ButtonHandler>();
        new GameObject("ExitText") { transform = { parent = exit.transform } }.AddComponent<Text>().text = "Exit";
        string[] tags = { "wall", "house", "radio", "obstacle", "cow", "chicken", "tractor", "well", "ducks", "anvil", "ground", "sand", "water" };
        for (int i = 0; i < tags.Length; i++)
        {
            var thing = new GameObject(tags[i]) { tag = tags[i] };
            // Worked positions: i = 0, 1, 2 give z = 0, 10, 20 on the camera's axis; i = 3
            // ("obstacle") gives (30, 0, 40) up to i = 12 ("water") at (120, 0, 40), 10 apart, so
            // no two radius-1 colliders overlap.
            thing.transform.position = i < 3 ? new Vector3(0, 0, 10 * i) : new Vector3(10 * i, 0, 40);
            // Each object gets a collider and its own AudioSource, so a bumped object can play a
            // sound under its own name.
            thing.AddComponent<Collider>();
            thing.AddComponent<AudioSource>();
        }
        // Find returns the first active object named "radio", built in the loop above.
        GameObject.Find("radio").AddComponent<WallCutOffScript>();
        // It has no ButtonHandler, so "click Gate" reaches it by SendMessage("OnMouseDown").
        var gate = new GameObject("Gate");
        gate.transform.position = new Vector3(-10, 0, 40);
        gate.AddComponent<Collider>();
        gate.AddComponent<DoorToggle>();
    }

    static GameObject MainCamera()
    {
        // Tagged "MainCamera" so Camera.main returns it while enabled; its AudioListener is the
        // scene's own.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        return camera;
    }

    /** The player prefab, spawned for a new connection at the spawn point. */
    static void Player()
    {
        // Built anew for each host or join command rather than cloned; the constructor puts it
        // into the scene at once.
        var player = new GameObject("Player") { tag = "Player" };
        var audio = player.AddComponent<AudioController>();
        // Reuses the player's first AudioSource if there is one; each other Source call below adds
        // a new source.
        audio.general = Source(player, "edge", player.GetComponent<AudioSource>());
        audio.source = Source(player, null);
        audio.sourceSteps = Source(player, "steps");
        audio.sourceBreathing = Source(player, "breathing");
        audio.waterSource = Source(player, "splash");
        audio.sourceBomb = Source(player, "tick");
        audio.sourceExplosion = Source(player, null);
        // Eight clips, clip0 to clip7; PlayAudio(8) prints nothing.
        audio.clips = Clips(Enumerable.Range(0, 8).Select(i => "clip" + i).ToArray());
        var timer = player.AddComponent<TimerScript>();
        // The clock starts at -1 and stays there while only the host is in.
        timer.timer = -1;
        timer.numberOfPlayers = 2;
        // Every player shares the one bomb prefab kept outside the scene.
        player.AddComponent<Switcher>().bomb = bomb;
        var collisions = player.AddComponent<CollisionControl>();
        collisions.clips = Clips("obstacle", "cow", "chicken", "ducks", "tractor", "radio", "anvil", "well", "house");
        collisions.steps = audio.sourceSteps;
        // A step source reads this group, named "sand", while the player is on sand, and null once
        // off it.
        collisions.mixer = new AudioMixerGroup { name = "sand" };
        player.AddComponent<PlayerUI>();
        player.AddComponent<RandomSpawn>();
        // AddComponent sends Awake before returning, so playerID is already set when the name
        // below reads it: the first player is "Player 1".
        var mover = player.AddComponent<BallMover>();
        mover.speed = 5;
        player.name = "Player " + mover.playerID;
        // A child only through its parent link; GetComponentInChildren finds its Camera and
        // AudioListener that way.
        var camera = new GameObject("PlayerCamera") { transform = { parent = player.transform } };
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<CameraController>();
        // The first player added after Listen is also the server's, so isServer is true for the
        // host's player alone.
        NetworkServer.AddPlayer(player);
    }

    /// <summary>
    /// Takes the given source or adds a new one; a null clip name leaves the clip null, and a named
    /// clip is a new AudioClip whose name the play lines print.
    /// </summary>
    static AudioSource Source(GameObject owner, string clip, AudioSource source = null)
    {
        source = source ?? owner.AddComponent<AudioSource>();
        source.clip = clip == null ? null : new AudioClip { name = clip };
        return source;
    }

    static AudioClip[] Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToArray();

    /// <summary>
    /// First throws when no active player has the id; inside Command that ends as "Cannot do".
    /// </summary>
    public static GameObject Player(int id) =>
        GameObject.FindGameObjectsWithTag("Player").First(p => p.GetComponent<BallMover>().playerID == id);

    /** The object of a tag, or with "player M", that player. */
    static GameObject Target(string[] w) => w[2] == "player" ? Player(int.Parse(w[3])) : GameObject.FindGameObjectWithTag(w[2]);

    /// <summary>
    /// Splits on spaces, dropping empty words; an exception from a missing word, a bad number, an
    /// unknown command or an object not found is caught and printed as "Cannot do: " with the line,
    /// and the next command still runs.
    /// </summary>
    public static void Command(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "click":
                    var clicked = GameObject.Find(w[1]);
                    var handler = clicked.GetComponent<ButtonHandler>();
                    // Exit also has a ButtonHandler, so it is matched by name first; it calls
                    // MainMenu only while its Button is enabled.
                    if (w[1] == "Exit")
                    {
                        if (clicked.GetComponent<Button>().enabled)
                            handler.MainMenu();
                    }
                    else if (handler == null)
                        clicked.SendMessage("OnMouseDown");
                    else
                    {
                        // The click sound starts before StartGame loads the map or ExitGame quits.
                        handler.ButtonSound();
                        if (w[1] == "Start")
                            handler.StartGame();
                        else
                            handler.ExitGame();
                    }
                    break;
                case "host":
                    // Listen empties the connections, so the host's player is the first and the
                    // server's.
                    NetworkServer.Listen();
                    Player();
                    break;
                case "join":
                    Player();
                    break;
                case "disconnect":
                    // Removes the connection, then destroys the player: OnDestroy on each
                    // component, then its camera child.
                    NetworkServer.Disconnect(Player(int.Parse(w[1])));
                    break;
                case "move":
                case "look":
                    // "move 1 0 1" gives (0, 1), forward; at speed 5 a wait of 1 moves the player
                    // 5 units.
                    var value = new Vector2(float.Parse(w[2]), float.Parse(w[3]));
                    Player(int.Parse(w[1])).SendMessage(w[0] == "move" ? "OnMove" : "OnRotation", new InputValue(value));
                    break;
                case "run":
                case "switch":
                    // These actions carry no value, so the message method gets null.
                    Player(int.Parse(w[1])).SendMessage(w[0] == "run" ? "OnRun" : "OnSwitch");
                    break;
                case "exitgame":
                    GameObject.Find("NetManager").SendMessage("OnExitGame");
                    break;
                case "hit":
                case "unhit":
                    // The bumped object is the target: the first object with the tag, or with
                    // "player M" that player.
                    Player(int.Parse(w[1])).SendMessage(w[0] == "hit" ? "OnCollisionEnter" : "OnCollisionExit", new Collision { gameObject = Target(w) });
                    break;
                case "enter":
                case "exit":
                    // Exit removes the first equal pair, so two enters and one exit leave one pair
                    // still sending OnTriggerStay.
                    var trigger = (Player(int.Parse(w[1])), Target(w).GetComponent<Collider>());
                    if (w[0] == "enter")
                        triggers.Add(trigger);
                    else
                        triggers.Remove(trigger);
                    trigger.Item1.SendMessage(w[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", trigger.Item2);
                    break;
                case "wait":
                    // Frames of 0.02 s: "wait 1" runs 50 and "wait 0.04" runs 2; the count is
                    // rounded, and the loop stops as soon as a script quits.
                    for (int i = (int)Math.Round(float.Parse(w[1]) / 0.02f); i > 0 && !Application.quit; i--)
                    {
                        // Sent before each frame; the list is copied first, and a pair whose
                        // player was destroyed tests false and is skipped.
                        foreach (var (player, collider) in triggers.Where(t => t.player).ToArray())
                            player.SendMessage("OnTriggerStay", collider);
                        // Runs Start on new components, then FixedUpdate and Update, with
                        // deltaTime 0.02.
                        Time.Frame(0.02f);
                    }
                    break;
                case "show":
                    Show();
                    break;
                default:
                    // Unknown commands end in the catch below like any other failure.
                    throw new ArgumentException();
            }
        }
        catch (Exception)
        {
            Console.WriteLine("Cannot do: " + line);
        }
    }

    /// <summary>
    /// "on" only when the object exists, has a T and that component is enabled; anything missing
    /// gives "off".
    /// </summary>
    static string Shown<T>(string name) where T : Behaviour => GameObject.Find(name)?.GetComponent<T>()?.enabled == true ? "on" : "off";

    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.active);
        // Only enabled texts with some text, on active objects.
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
            Console.WriteLine(text.gameObject.name + ": " + text.text);
        Console.WriteLine($"panel {Shown<Image>("PanelBack")}, exit {Shown<Button>("Exit")}, bomb icon {Shown<RawImage>("bombimage")}, cursor {(Cursor.visible ? "on" : "off")}");
        foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
        {
            var mover = player.GetComponent<BallMover>();
            Console.WriteLine($"player {mover.playerID} at {player.transform.position} facing {player.transform.rotation.eulerAngles.y:0.#} speed {mover.speed}{(mover.hasBomb ? " holds the bomb" : "")}");
        }
        // Only the map has a radio; on the start screen the null check skips the line, and the
        // gate is built with the radio.
        var radio = GameObject.Find("radio")?.GetComponent<AudioSource>();
        if (radio)
            Console.WriteLine($"radio volume {radio.volume:0.###} pitch {radio.pitch:0.###}, gate turned {GameObject.Find("Gate").transform.rotation.eulerAngles.y}");
    }
}
