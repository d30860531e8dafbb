/*
 * Registers the scenes, creates a HighscoreServer and plays through the menu, Level 1 and the
 * highscore screens. It calls controller methods, sets UI values and sends input and touch
 * messages to the ball. Show after each step prints only what changed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Scenes;

// The start: plays one run as a player would, printing what the screen shows.
Register();
new HighscoreServer("http://localhost:5080/");
Load("Menu");
Show();

var menu = Object.FindFirstObjectByType<MenuController>();
menu.SelectHarambe();
Object.FindFirstObjectByType<Slider>().value = 0.5f;
Object.FindFirstObjectByType<AudioOption>().SaveVolume();
Show();

menu.GoToLevel1();
Engine.Frame(2);
Show();

var ball = Named("Ball");
var rb = ball.GetComponent<Rigidbody>();
Touch("Ground box");
RollTo("Banana 1");
ball.SendMessage("OnJump");
Engine.Frame(20);
Say("jump");
// Puts the ball back at y = 0 after the jump: (0, 1.5, 5) plus 1.5 × (0, −1, 0) gives (0, 0, 5).
ball.transform.position += ball.transform.position.y * Vector3.down;
rb.velocity = Vector3.zero;
Touch("Ground box");
RollTo("Switch");
RollTo("Banana 2");
RollTo("Banana 3");
RollTo("Finish");
while (SceneManager.GetActiveScene().name == "Level 1")
{
    Engine.Frame();
}
// A scene switch lands at the end of a frame, so this extra frame runs the next scene's Awake and
// Start.
Engine.Frame();
Show();
Object.FindFirstObjectByType<TMP_InputField>().text = "Harambe";
Object.FindFirstObjectByType<HighscoreController>().SaveHighscore();
Engine.Frame(2);
Show();
Load("Highscores");
Show();

void RollTo(string name)
{
    var target = Named(name).transform;
    while (Vector3.Distance(ball.transform.position, target.position) > 0.5f)
    {
        Steer(target.position - ball.transform.position);
    }
    Touch(name);
    while (rb.velocity.magnitude > 0.2f)
    {
        Steer(-rb.velocity);
    }
    Steer(Vector3.zero);
    Say($"roll to {name}");
}

// The input takes the direction's x and z after normalizing: (3, 0, 4) gives (0.6, 0.8), and a
// zero direction stays zero.
void Steer(Vector3 direction)
{
    ball.SendMessage("OnMovement", new InputValue(new Vector2(direction.normalized.x, direction.normalized.z)));
    Engine.Frame();
}

void Say(string action)
{
    System.Console.WriteLine($"> {action}");
    Show();
}
