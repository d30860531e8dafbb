/*
 * Holds the shared test base and the menu tests. Every test object resets the engine and registers
 * the scenes before anything loads. Tests run one at a time because they share that engine state,
 * the saved preferences and the scene registry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Scenes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World
{
    protected World()
    {
        Engine.Reset();
        Scenes.Register();
    }

    /// <summary>
    /// Returns only the first loaded object of the type, even when several exist.
    /// </summary>
    protected static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>();

    protected static string Text(string name) => Named(name).GetComponent<TextMeshProUGUI>().text;
}

public class MenuTests : World
{
    [Fact]
    public void ChosenSkinIsShownSavedRestoredAndWornByTheBall()
    {
        // The default skin is leMonke. Choosing harambe sets the controller's material and saves
        // its name, and a reload then shows that skin's background and dresses the ball in it in
        // level 1.
        Scenes.Load("Menu");
        Assert.False(Named("harambe background").activeSelf);
        Assert.Same(Scenes.leMonke, Find<GameController>().ballskin);
        Find<MenuController>().SelectHarambe();
        Assert.Same(Scenes.harambe, Find<GameController>().ballskin);
        Assert.Equal("harambe", PlayerPrefs.GetString("ballskin"));

        Scenes.Load("Menu");
        Assert.True(Named("harambe background").activeSelf);
        Assert.False(Named("leMonke background").activeSelf);
        Find<MenuController>().GoToLevel1();
        Engine.Frame(2);
        Assert.Same(Scenes.harambe, Find<BallController>().GetComponent<MeshRenderer>().material);
    }

    [Fact]
    public void LevelButtonsLoadTheirLevelWithItsBestTime()
    {
        PlayerPrefs.SetFloat("Highscore1", 31.5f);
        PlayerPrefs.SetFloat("Highscore2", 42.25f);
        foreach (var (level, bestTime) in new[] { (1, "PB: 31.50"), (2, "PB: 42.25") })
        {
            // Each level starts from a fresh menu. The cast on the next line gives the conditional
            // a delegate type, which two method groups alone lack.
            Scenes.Load("Menu");
            (level == 1 ? (System.Action)Find<MenuController>().GoToLevel1 : Find<MenuController>().GoToLevel2)();
            Engine.Frame(2);
            Assert.Equal(level, Find<GameController>().level);
            Assert.Equal($"Level {level}", SceneManager.GetActiveScene().name);
            Assert.Equal(bestTime, Text("Best time"));
        }
    }

    [Fact]
    public void OneGameControllerKeepsTheLevelAndPlaysMusicOutsideLevels()
    {
        // The controller made in the menu survives both scene changes as the only one. It keeps
        // level 2 and plays its music in the menu but not in the level.
        Scenes.Load("Menu");
        var gameController = Find<GameController>();
        Find<MenuController>().GoToLevel2();
        Engine.Frame(2);
        Assert.False(gameController.GetComponent<AudioSource>().isPlaying);

        Find<BallController>().gameObject.SendMessage("OnMenu");
        Engine.Frame(2);
        Assert.Same(gameController, Assert.Single(Object.FindObjectsByType<GameController>(FindObjectsInactive.Include, FindObjectsSortMode.None)));
        Assert.Equal(2, gameController.level);
        Assert.True(gameController.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void VolumeSliderSetsTextMixerAndSavedVolume()
    {
        Scenes.Load("Menu");
        Assert.Equal("100%", Text("Volume"));
        // Half volume shows 50% and sets the mixer to 20·log10(0.5), about -6.021 decibels. After
        // saving, a reloaded menu starts its slider at 0.5.
        Find<Slider>().value = 0.5f;
        Assert.Equal("50%", Text("Volume"));
        Assert.True(Scenes.mixer.GetFloat("MainVol", out var decibels));
        Assert.Equal(-6.021f, decibels, 3);

        Find<AudioOption>().SaveVolume();
        Scenes.Load("Menu");
        Assert.Equal(0.5f, Find<Slider>().value);
    }
}
