/*
 * Drives the highscore scenes against an in-memory server started for each test. Each instance
 * takes the next loopback port, points the scenes' server address at it, loads the menu and gives
 * the game controller a score of 12.5. Tests then either seed the server's list directly or save
 * through the name field, and read named labels.
 */
using System.Linq;
using System.Text.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scenes;

public class HighscoreTests : World
{
    /// <summary>
    /// Each test gets a new instance, and the field initializer below raises this first, so the
    /// first instance listens on 5101 and the constructor's address uses that same value.
    /// </summary>
    private static int port = 5100;
    private readonly HighscoreServer highscores = new($"http://localhost:{++port}/");

    public HighscoreTests()
    {
        server = $"http://localhost:{port}/api/highscores/supermonkeball";
        Load("Menu");
        Find<GameController>().score = 12.5f;
    }

    /// <summary>
    /// Types the name, saves, waits two frames and returns the error label, where an empty string
    /// means no error was shown.
    /// </summary>
    private static string Save(string name)
    {
        Find<TMP_InputField>().text = name;
        Find<HighscoreController>().SaveHighscore();
        Engine.Frame(2);
        return Text("errorTextfield");
    }

    [Fact]
    public void HighscoresSceneShowsTheTopTenOfBothLevelsLowestFirst()
    {
        // Scores 1100 down to 100 go to level 1 and score 0 to level 2. Names are cut to ten
        // characters and 1000 shows as 999.99, so the top ten are the nine hundreds followed by
        // that capped value.
        for (int i = 11; i >= 0; i--)
        {
            highscores.scores.Add((i > 0 ? "1" : "2", JsonSerializer.SerializeToElement(new { name = $"Monkey number {i}", score = i * 100 })));
        }
        Load("Highscores");
        Assert.Equal(string.Concat(Enumerable.Repeat("Monkey num\n", 10)), Text("namesLevel1"));
        Assert.Equal(string.Concat(Enumerable.Range(1, 9).Select(i => $"{i}00.00\n")) + "999.99\n", Text("scoresLevel1"));
        Assert.Equal("  0.00\n", Text("scoresLevel2"));
    }

    [Fact]
    public void SavedNameAndTimeShowInTheRefreshedList()
    {
        PlayerPrefs.SetString("username", "Harambe");
        Load("Highscores Level 1");
        Assert.Equal((" 12.50", "Harambe"), (Text("scoreText"), Find<TMP_InputField>().text));
        Assert.Equal("", Save("Monke"));
        Assert.Equal(("Monke", false), (PlayerPrefs.GetString("username"), Find<Button>().interactable));
        Assert.Equal(("Monke\n", " 12.50\n"), (Text("namesLevel1"), Text("scoresLevel1")));
    }

    [Fact]
    public void BadNamesAndAServerThatIsDownShowTheirErrorForFiveSeconds()
    {
        // An 11-character name is refused and the error clears within 250 frames. With nothing
        // answering on port 1, loading and saving both report errors and the button stays usable.
        Load("Highscores Level 1");
        Assert.Equal("Name length has to be between 1 and 10 characters.", Save("Monkey King"));
        Engine.Frame(250);
        Assert.Equal("", Text("errorTextfield"));
        Assert.Equal("Name length has to be between 1 and 10 characters.", Save(""));

        server = "http://localhost:1/api/highscores/supermonkeball";
        Load("Highscores Level 1");
        Assert.Equal("Error while getting highscores.", Text("errorTextfield"));
        Assert.Equal(("Error while saving highscore.", true), (Save("Monke"), Find<Button>().interactable));
    }
}
