using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The engine's part: the scenes built in code, as the scene files would hold them.
public static class Scenes
{
    public static readonly Material leMonke = new() { name = "leMonke" };
    public static readonly Material harambe = new() { name = "harambe" };
    public static readonly AudioMixer mixer = new();
    private static readonly Dictionary<Component, string> shown = new();
    private static string shownScene;

    public static void Register()
    {
        SceneManager.buildList.Add(("Menu", Menu));
        SceneManager.buildList.Add(("Level 1", Level));
        SceneManager.buildList.Add(("Level 2", Level));
    }

    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame(2);
    }

    public static void Show()
    {
        if (shownScene != SceneManager.GetActiveScene().name)
        {
            shownScene = SceneManager.GetActiveScene().name;
            shown.Clear();
            Console.WriteLine($"[{shownScene}]");
        }
        foreach (var component in UnityEngine.Object.FindObjectsByType<Component>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            var text = component switch
            {
                TextMeshProUGUI t => t.text,
                Image => component.gameObject.activeInHierarchy ? "shown" : "hidden",
                _ => null
            };
            if (text == null || shown.TryGetValue(component, out var old) && old == text) continue;
            shown[component] = text;
            Console.WriteLine($"  {component.gameObject.name}: {text}");
        }
    }

    private static void Menu()
    {
        var music = New("GameController").AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "menu music", length = 60 };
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
        New("Volume slider", audioOption).AddComponent<Slider>().onValueChanged.AddListener(audioOption.ChangeVolume);
    }

    private static void Level()
    {
        New("Main Camera").AddComponent<Camera>();

        var ball = New("Ball").AddComponent<BallController>();
        ball.gameObject.tag = "Player";
        ball.gameObject.AddComponent<Rigidbody>();
        ball.gameObject.AddComponent<MeshRenderer>();
        ball.gameObject.AddComponent<AudioSource>().loop = true;
        Set(ball, "levelMusic", new AudioClip { name = "level music", length = 60 });
        Set(ball, "cameraOffset", new Vector3(0, 3, -6));
        Set(ball, "collectibleCounter", Text("Counter", ball));
        Set(ball, "collectMoreText", Text("Message", ball));
        Set(ball, "stopWatchTime", Text("Stopwatch", ball));
        Set(ball, "highscoreTime", Text("PB", ball));
    }

    private static GameObject New(string name, Component parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    private static TextMeshProUGUI Text(string name, Component parent) => New(name, parent).AddComponent<TextMeshProUGUI>();

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
