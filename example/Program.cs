// The start: does the host's part for the scripts in src/ on the engine stand-in in stubs/. It
// builds the scenes Song1 and Song2 out of GameObjects and the scripts, loads Song1 and plays the
// game from typed commands, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game as a text loop. Game registers its Build as the engine's scene builder, so every
/// scene load rebuilds the objects and fills the scripts' serialized fields by reflection before
/// Awake runs; this covers the first load and any load the scripts ask for. Run turns each command
/// into engine actions: waits and key presses advance frames, while contacts and clicks send
/// messages at once without running a frame. Show prints the state read back from the scene's
/// objects. The scene map is replaced on each build, but the things dictionary is kept across
/// loads, and its destroyed entries are remade on their next contact.
/// </summary>
public static class Program
{
    /// <summary>
    /// The loop reads until quit or Application.Quit sets Ended, or input ends. Ended is checked
    /// before ReadLine, so no line is read after a quit.
    /// </summary>
    public static void Main()
    {
        // The constructor already loads Song1 and runs its Awakes, so the first command meets a
        // built scene at frame 0.
        var game = new Game();
        for (string line; !game.Ended && (line = Console.ReadLine()) != null;)
        {
            game.Run(line);
        }
    }
}

public class Game
{
    // Each menu with the buttons on it; a button calls the GManager method of its name.
    static readonly (string menu, string[] buttons)[] menus =
    {
        ("mainMenu", new[] { "closeMenu", "restartScene", "restartLevel", "onSocialsClick", "quitGame" }),
        ("socialsMenu", new[] { "openTwitter", "openYoutube", "openTiktok", "openFacebook", "onBackClick" }),
        ("nextLevelMenu", new[] { "getSecondSong" }),
        ("gamewinMenu", new[] { "onGameWinSocialsClick", "quitGame" }),
    };
    /// <summary>
    /// These are the names of the GManager text fields, filled in this order, and show prints them
    /// in this order too.
    /// </summary>
    static readonly string[] texts = { "textUI", "subtextUI", "InstructionsUI", "SavepointUI" };
    /// <summary>
    /// The first three are the player's lanes and get Rigidbodies. Panel is built apart, but
    /// contact commands accept it as a piece too.
    /// </summary>
    static readonly string[] pieces = { "Left", "Center", "Right", "Panel" };
    /// <summary>
    /// Each gets an Animator and fills the PlayerCenterTrigger field of the same name with a
    /// lower-case first letter, such as PanelB to panelB.
    /// </summary>
    static readonly string[] animated = { "PanelB", "CarRow1", "CarRow2", "CarRow3", "ChildShipsRight", "ChildShipsLeft" };

    // The objects of the scene now loaded, by name, and the things the pieces have met.
    readonly Dictionary<string, GameObject> scene = new Dictionary<string, GameObject>();
    /// <summary>
    /// This is not cleared on a load. The engine destroys these objects with the scene, a destroyed
    /// object compares equal to null, and Contact then makes a new one under the same name.
    /// </summary>
    readonly Dictionary<string, GameObject> things = new Dictionary<string, GameObject>();
    /// <summary>
    /// Each Build makes a new one, and show reads it for the centre colour.
    /// </summary>
    Material centerMaterial;

    public bool Ended { get; private set; }

    public Game()
    {
        // This must be set before NewGame, because the load inside NewGame calls it.
        Engine.buildScene = Build;
        // This lets the quitGame button end the loop through Application.Quit.
        Application.quitting += () => Ended = true;
        Engine.NewGame("Song1");
    }

    /// <summary>
    /// Registers the object by name for Build, Contact, Click and Show. A second object of the same
    /// name replaces the first in the map.
    /// </summary>
    GameObject Make(string name, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        return scene[name] = go;
    }

    // Fills a [SerializeField] field, as Unity does from the scene.
    static void Fill(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(script, value);

    /// <summary>
    /// The engine calls this on each load, after the objects not kept are destroyed. Awake then
    /// runs on the new scripts in the order they were added here.
    /// </summary>
    void Build(string sceneName)
    {
        // The old entries are already destroyed by this point.
        scene.Clear();
        // GManager first: on a reload its Awake starts the player before PlayerMovement's Awake runs.
        var manager = Make("GManager").AddComponent<GManager>();
        foreach (string name in texts)
        {
            var text = Make(name).AddComponent<TextMeshProUGUI>();
            // Only subtextUI starts enabled; show prints a text only while it is enabled and not
            // empty.
            text.enabled = name == "subtextUI";
            Fill(manager, name, text);
        }
        foreach (var (menu, _) in menus)
        {
            // Every menu starts hidden, and Click needs one of a button's menus to be active.
            Make(menu).SetActive(false);
            Fill(manager, menu, scene[menu]);
        }
        Fill(manager, "restartSavepointBtn", Make("restartSavepointBtn").AddComponent<Button>());
        Fill(manager, "videoPanel", Make("videoPanel"));
        if (sceneName == "Song1")
        {
            // Song2 has no splash screen, which is why show looks it up with TryGetValue.
            Fill(manager, "splashScreen", Make("splashScreen"));
        }

        var music = Make("Music").AddComponent<Music>();
        foreach (string name in new[] { "Musicfile", "WreckedSound", "CheerSound" })
        {
            Fill(music, name, Make(name).AddComponent<AudioSource>());
        }

        for (int i = 0; i < 3; i++)
        {
            // The lanes are 3 apart at y 1: Left at x -5.36, Center at -2.36 and Right at 0.64.
            Make(pieces[i], -5.36f + 3f * i, 1f).AddComponent<Rigidbody>();
        }
        var left = scene["Left"].transform;
        var panel = Make("Panel", 0f, 13.2f, 55f).AddComponent<Panel>();
        Fill(panel, "panelRb", panel.gameObject.AddComponent<Rigidbody>());
        Fill(panel, "leftTransform", left);
        // The camera notes its distance to the Left piece in Awake, before PlayerMovement's Awake
        // moves the pieces to a savepoint.
        var camera = Make("Camera", 0f, 8f, -12f).AddComponent<CameraFollow>();
        Fill(camera, "leftTransform", left);

        var movement = Make("Player").AddComponent<PlayerMovement>();
        for (int i = 0; i < 3; i++)
        {
            // For example, Left fills the fields leftRb and leftTransform.
            string field = pieces[i].ToLowerInvariant();
            Fill(movement, field + "Rb", scene[pieces[i]].GetComponent<Rigidbody>());
            Fill(movement, field + "Transform", scene[pieces[i]].transform);
        }
        // Left and Right take collisions, and Center takes triggers.
        scene["Left"].AddComponent<PlayerCollision>();
        scene["Right"].AddComponent<PlayerCollision>();
        var center = scene["Center"].AddComponent<PlayerCenterTrigger>();
        centerMaterial = new Material();
        // This is the starting centre colour, which show reports as 0.78 0.78 0.78 0.3.
        centerMaterial.SetColor("_Color", new Color(0.78f, 0.78f, 0.78f, 0.3f));
        Fill(center, "centerMaterial", centerMaterial);
        foreach (string name in animated)
        {
            Make(name).AddComponent<Animator>();
            Fill(center, char.ToLowerInvariant(name[0]) + name.Substring(1), scene[name]);
        }
        Fill(center, "bgVideoPanel", scene["videoPanel"]);
    }

    public void Run(string line)
    {
        // A blank line gives no words, so FirstOrDefault gives null.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case null:
                return;
            // wait rounds to whole frames of 0.02 s: wait 5.8 runs 290 frames and wait 0.1 runs 5.
            // A negative or unreadable time falls to the unknown command case.
            case "wait" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0f:
                for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
                {
                    Engine.Frame();
                }
                return;
            case "tap":
            case "hold":
            case "release":
                // The key must be a KeyCode name exactly as written, such as RightArrow.
                if (w.Length != 2 || !Enum.GetNames<KeyCode>().Contains(w[1]))
                {
                    Console.WriteLine("unknown key: " + string.Join(' ', w.Skip(1)));
                    return;
                }
                var key = Enum.Parse<KeyCode>(w[1]);
                // tap presses and releases over two frames (0.04 s), while hold only presses and
                // release only releases, one frame each. Pressing a key already held adds no
                // key-down, since Engine.Press needs a new key.
                if (w[0] != "release")
                {
                    Engine.Press(key);
                    Engine.Frame();
                }
                if (w[0] != "hold")
                {
                    Engine.Release(key);
                    Engine.Frame();
                }
                return;
            case "enter":
            case "exit":
            case "hit":
                Contact(w);
                return;
            case "click":
                Click(w);
                return;
            case "show":
                Show();
                return;
            case "quit":
                Ended = true;
                return;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
    }

    /// <summary>
    /// Sends a trigger or collision message straight to the piece's scripts without running a
    /// frame. The thing's name is also its tag.
    /// </summary>
    void Contact(string[] w)
    {
        if (w.Length != 3 || !pieces.Contains(w[1]))
        {
            Console.WriteLine("unknown piece, or no thing: " + string.Join(' ', w));
            return;
        }
        var piece = scene[w[1]];
        things.TryGetValue(w[2], out var thing);
        if (w[0] == "exit")
        {
            // An exit on a thing never entered, or one gone with its scene, does nothing.
            if (thing != null)
            {
                piece.SendMessage("OnTriggerExit", thing.GetComponent<Collider>());
            }
            return;
        }
        if (thing == null)
        {
            thing = things[w[2]] = new GameObject(w[2]) { tag = w[2] };
            thing.AddComponent<Collider>();
        }
        if (w[0] == "enter")
        {
            piece.SendMessage("OnTriggerEnter", thing.GetComponent<Collider>());
            return;
        }
        // hit sends OnCollisionEnter and then OnCollisionStay with the same Collision, as in one
        // frame of contact.
        var collision = new Collision(thing);
        piece.SendMessage("OnCollisionEnter", collision);
        piece.SendMessage("OnCollisionStay", collision);
    }

    /// <summary>
    /// Checks in order that the button exists, that a menu holding it is shown, and, for
    /// restartScene, that the savepoint button is interactable. Only then does it call the GManager
    /// method of that name.
    /// </summary>
    void Click(string[] w)
    {
        // The words after click are joined with spaces into one button name.
        string button = w.Length == 2 ? w[1] : string.Join(' ', w.Skip(1));
        // quitGame sits on two menus, so one shown menu that holds the button is enough.
        var on = menus.Where(m => m.buttons.Contains(button)).Select(m => scene[m.menu]).ToList();
        if (on.Count == 0)
        {
            Console.WriteLine("unknown button: " + button);
        }
        else if (!on.Any(menu => menu.activeSelf))
        {
            Console.WriteLine("no menu shown has the button " + button);
        }
        else if (button == "restartScene" && !scene["restartSavepointBtn"].GetComponent<Button>().interactable)
        {
            Console.WriteLine("restartScene is not clickable without a savepoint");
        }
        else
        {
            // The value is null, so a method without parameters is called with none.
            scene["GManager"].SendMessage(button, null);
        }
    }

    /// <summary>
    /// Prints up to three decimals in the invariant culture with trailing zeros dropped: 0.3f
    /// prints 0.3 and 29.86f prints 29.86.
    /// </summary>
    static string N(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);

    static string Sound(AudioSource audio) =>
        (audio.isPlaying ? "playing" : audio.isPaused ? "paused" : "stopped") + " at " + N(audio.time) + " s, volume " + N(audio.volume);

    /// <summary>
    /// Each show starts with a line beginning "scene", which the tests split on. The speed shown is
    /// the Left piece's z velocity.
    /// </summary>
    void Show()
    {
        var left = scene["Left"].transform.position;
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, time {N(Time.time)} s, cursor {(Cursor.visible ? "shown" : "hidden")}");
        Console.WriteLine($"player x {N(left.x)} z {N(left.z)}, speed {N(scene["Left"].GetComponent<Rigidbody>().velocity.z)}");
        foreach (string name in texts)
        {
            var text = scene[name].GetComponent<TextMeshProUGUI>();
            if (text.enabled && text.text != "")
            {
                Console.WriteLine($"{name}: {text.text}");
            }
        }
        // splashScreen may be missing in Song2 or destroyed, and the null check covers the
        // destroyed case.
        var shown = menus.Select(m => m.menu).Concat(new[] { "videoPanel", "splashScreen" })
            .Where(name => scene.TryGetValue(name, out var go) && go != null && go.activeSelf);
        Console.WriteLine("shown: " + string.Join(", ", shown));
        Console.WriteLine("music " + Sound(scene["Musicfile"].GetComponent<AudioSource>()));
        Console.WriteLine($"wreck sound {Sound(scene["WreckedSound"].GetComponent<AudioSource>())}; cheer {Sound(scene["CheerSound"].GetComponent<AudioSource>())}");
        var c = centerMaterial.GetColor("_Color");
        Console.WriteLine($"centre colour {N(c.r)} {N(c.g)} {N(c.b)} {N(c.a)}");
        var camera = scene["Camera"].GetComponent<CameraFollow>();
        Console.WriteLine($"camera z {N(camera.transform.position.z)} {(camera.isFollowing ? "following" : "not following")}, panel z {N(scene["Panel"].transform.position.z)}");
        var f = RenderSettings.fogColor;
        Console.WriteLine($"fog {(RenderSettings.fog ? "on" : "off")}, density {N(RenderSettings.fogDensity)}, colour {N(f.r)} {N(f.g)} {N(f.b)} {N(f.a)}");
        // Lists only the enabled animators that have been played.
        foreach (string name in animated.Where(name => scene[name].GetComponent<Animator>().enabled && scene[name].GetComponent<Animator>().playing != null))
        {
            Console.WriteLine($"{name} plays {scene[name].GetComponent<Animator>().playing}");
        }
    }
}
