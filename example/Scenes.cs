/*
 * Builds each scene in code. Register maps scene names to builder methods, and SceneManager runs a
 * builder when a load becomes due; Named, Touch and Show then find the built objects by name or
 * type. Builders create objects through New and Box and fill the controllers' fields by reflection
 * through Set, with the field names given as strings. Show keeps the last printed text of each
 * component, so repeated calls print only the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The engine's part: the scenes built in code, as the scene files would hold them.
public static class Scenes
{
    /// <summary>
    /// Created once and reused on every Menu build, so each menu gets the same Material and
    /// AudioMixer instances.
    /// </summary>
    public static readonly Material leMonke = new() { name = "leMonke" };
    public static readonly Material harambe = new() { name = "harambe" };
    public static readonly AudioMixer mixer = new();
    /// <summary>
    /// Read only when a highscores scene is built, so a change affects only scenes built
    /// afterwards.
    /// </summary>
    public static string server = "http://localhost:5080/api/highscores/supermonkeball";
    /// <summary>
    /// Holds the last text printed for each component; a component missing here counts as never
    /// printed.
    /// </summary>
    private static readonly Dictionary<Component, string> shown = new();
    private static string shownScene;

    /// <summary>
    /// Entries are appended in this order, so build indices run from 0 for Menu to 5 for Highscores
    /// Level 2, and Level 1 and Level 2 share one builder. A second call appends duplicates, and a
    /// lookup by name takes the first match.
    /// </summary>
    public static void Register()
    {
        SceneManager.buildList.Add(("Menu", Menu));
        SceneManager.buildList.Add(("Level 1", Level));
        SceneManager.buildList.Add(("Level 2", Level));
        SceneManager.buildList.Add(("Highscores", () => Highscores(0)));
        SceneManager.buildList.Add(("Highscores Level 1", () => Highscores(1)));
        SceneManager.buildList.Add(("Highscores Level 2", () => Highscores(2)));
    }

    /// <summary>
    /// LoadScene only records the index. The first frame ends by destroying the old objects and
    /// building the scene, and the second frame runs Awake and Start on the new behaviours.
    /// </summary>
    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame(2);
    }

    public static void Show()
    {
        // A header is printed only when the active scene's name differs from the last one printed.
        if (shownScene != SceneManager.GetActiveScene().name)
        {
            shownScene = SceneManager.GetActiveScene().name;
            Console.WriteLine($"[{shownScene}]");
        }
        // Inactive objects are included so that an Image under them can be reported as hidden;
        // other component types give null and are skipped.
        foreach (var component in UnityEngine.Object.FindObjectsByType<Component>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            var text = component switch
            {
                TextMeshProUGUI t => t.text,
                Image => component.gameObject.activeInHierarchy ? "shown" : "hidden",
                _ => null
            };
            // The assignment inside the string stores the printed text, so an unchanged value
            // prints once. A new TextMeshProUGUI with empty text still prints once, because null
            // differs from the empty string.
            if (text != null && shown.GetValueOrDefault(component) != text) Console.WriteLine($"  {component.gameObject.name}: {shown[component] = text}");
        }
    }

    private static void Menu()
    {
        var music = New("GameController").AddComponent<AudioSource>();
        music.clip = Clip("menu music", 60);
        music.loop = true;
        music.Play();
        music.gameObject.AddComponent<GameController>();

        var menu = New("Menu").AddComponent<MenuController>();
        Set(menu, "leMonkeMaterial", leMonke);
        Set(menu, "harambeMaterial", harambe);
        Set(menu, "leMonkeBackground", New("leMonke background", menu).AddComponent<Image>());
        Set(menu, "harambeBackground", New("harambe background", menu).AddComponent<Image>());

        var audioOption = New("Audio").AddComponent<AudioOption>();
        Set(audioOption, "mixer", mixer);
        Set(audioOption, "volumeValueText", Text("Volume", audioOption));
        // The slider fires its event on every set, so setting its value calls ChangeVolume through
        // this listener.
        New("Volume slider", audioOption).AddComponent<Slider>().onValueChanged.AddListener(audioOption.ChangeVolume);
    }

    public static GameObject Named(string name)
    {
        // Searches every object, active or not, in creation order and returns the first one with
        // that name; a name that is not found makes First throw InvalidOperationException.
        return UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(t => t.gameObject.name == name).gameObject;
    }

    public static void Touch(string name, string message = "OnTriggerEnter")
    {
        var ball = Named("Ball");
        var other = Named(name);
        // A message starting with OnTrigger passes the other object's Collider, which for a box is
        // its BoxCollider. Any other message, such as OnCollisionEnter, passes a new Collision
        // whose gameObject is the other object. Both objects receive the message.
        bool trigger = message.StartsWith("OnTrigger");
        ball.SendMessage(message, trigger ? other.GetComponent<Collider>() : new Collision { gameObject = other });
        other.SendMessage(message, trigger ? ball.GetComponent<Collider>() : new Collision { gameObject = ball });
    }

    /// <summary>
    /// Level 1 and Level 2 both run this builder, so they share one layout.
    /// </summary>
    private static void Level()
    {
        New("Main Camera").AddComponent<Camera>();
        New("Fix coyote").AddComponent<FixCoyote>();
        var ground = New("Ground").AddComponent<Coyote>();
        ground.transform.localScale = new Vector3(10, 1, 40);
        ground.coyoteTime = 0.25f;
        ground.groundShrink = 0.2f;
        // Both boxes are children of Ground and sit at the world origin.
        Box("Ground box", Vector3.zero, "Ground", ground);
        Box("Coyote box", Vector3.zero, "Coyote", ground);

        var player = New("Ball");
        player.tag = "Player";
        player.AddComponent<Collider>();
        player.AddComponent<Rigidbody>();
        player.AddComponent<MeshRenderer>();
        player.AddComponent<AudioSource>().loop = true;
        var ball = player.AddComponent<BallController>();
        Set(ball, "levelMusic", Clip("level music", 60));
        Set(ball, "cameraOffset", new Vector3(0, 3, -6));
        Set(ball, "collectibleCounter", Text("Counter", ball));
        Set(ball, "collectMoreText", Text("Message", ball));
        Set(ball, "stopWatchTime", Text("Stopwatch", ball));
        Set(ball, "highscoreTime", Text("Best time", ball));
        Set(ball, "drag", 2f);
        Set(ball, "finishClip", Clip("finish", 2));
        Set(ball, "collectMoreClip", Clip("collect more"));
        Set(ball, "deathClip", Clip("death"));
        Set(ball, "jumpClip", Clip("jump"));
        New("Dust").AddComponent<ParticleSystem>().gameObject.AddComponent<DustSpawner>();

        Banana("Banana 1", new Vector3(0, 0, 5));
        var door = Box("Door", new Vector3(0, 0, 10)).AddComponent<Door>();
        Set(door, "speed", 5f);
        // Banana 2 starts inactive, and it and the door are the switch's connected objects. Named
        // still finds it because it searches inactive objects.
        var hidden = Banana("Banana 2", new Vector3(0, 0, 12));
        hidden.SetActive(false);
        var button = Box("Switch", new Vector3(3, 0, 8)).AddComponent<Switch>();
        button.gameObject.AddComponent<MeshRenderer>().material = new Material { name = "switch" };
        button.gameObject.AddComponent<AudioSource>().clip = Clip("click");
        Set(button, "connectedObjects", new[] { door.gameObject, hidden });
        var floor = Box("Moving floor", new Vector3(1, 0, 20)).AddComponent<MovingFloor>();
        Set(floor, "startPoint", new Vector3(0, 0, 15));
        Set(floor, "endPoint", new Vector3(0, 0, 25));
        Set(floor, "speed", 2f);
        Box("Finish", new Vector3(0, 0, 30), "Finish");
        Banana("Banana 3", new Vector3(3, 0, 33));
        Box("Death plane", new Vector3(0, -10, 0), "DeathPlane");
    }

    private static void Highscores(int levelNum)
    {
        // levelNum is 0 for the plain Highscores scene and 1 or 2 for the level variants, as
        // passed from Register.
        var highscores = New("Highscores").AddComponent<HighscoreController>();
        Set(highscores, "levelNum", levelNum);
        Set(highscores, "serverUrl", server);
        // Each field gets a child TextMeshProUGUI named after the field, so Show prints lines such
        // as "scoreText:" followed by its text.
        foreach (var field in new[] { "namesLevel1", "scoresLevel1", "namesLevel2", "scoresLevel2", "scoreText", "errorTextfield" })
        {
            Set(highscores, field, Text(field, highscores));
        }
        Set(highscores, "nameInput", New("Name", highscores).AddComponent<TMP_InputField>());
        Set(highscores, "saveHighscoreButton", New("Save", highscores).AddComponent<Button>());
    }

    private static GameObject Banana(string name, Vector3 position)
    {
        var banana = Box(name, position, "Collectible");
        banana.AddComponent<MeshRenderer>();
        banana.AddComponent<ParticleSystem>();
        banana.AddComponent<AudioSource>().clip = Clip("pick up");
        Set(banana.AddComponent<Collectible>(), "rotationSpeed", 90f);
        return banana;
    }

    private static GameObject Box(string name, Vector3 position, string tag = "Untagged", Component parent = null)
    {
        // The position is set after parenting, so it is a world position.
        var box = New(name, parent);
        box.tag = tag;
        box.transform.position = position;
        box.AddComponent<BoxCollider>();
        return box;
    }

    private static GameObject New(string name, Component parent = null)
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the root. SetParent keeps the world position, which
        // is still zero at this point.
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    /// <summary>
    /// The length is in seconds of Time.time, and AudioSource uses it to decide when a clip that
    /// does not loop stops playing.
    /// </summary>
    private static AudioClip Clip(string name, float length = 1) => new() { name = name, length = length };

    private static TextMeshProUGUI Text(string name, Component parent) => New(name, parent).AddComponent<TextMeshProUGUI>();

    private static void Set(object target, string field, object value)
    {
        // Finds instance fields, public or private, by name. An unknown name makes GetField return
        // null, so the call throws NullReferenceException. A value of another type, such as 2 for
        // a float field where 2f is needed, makes SetValue throw ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
