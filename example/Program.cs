using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Scenes;

// The start: plays one run as a player would, printing what the screen shows.
Register();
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
System.Console.WriteLine($"  Ball skin: {Object.FindFirstObjectByType<MeshRenderer>().material.name}");

var ball = Named("Ball");
var rb = ball.GetComponent<Rigidbody>();
Touch("Ground box");
RollTo("Banana 1");
ball.SendMessage("OnJump");
Engine.Frame(20);
Say("jump");
ball.transform.position += ball.transform.position.y * Vector3.down;
rb.velocity = Vector3.zero;
Touch("Ground box");
RollTo("Switch");
RollTo("Banana 2");
System.Console.WriteLine($"  Door: {Named("Door").transform.position}");
RollTo("Moving floor", "OnCollisionEnter");
Engine.Frame(50);
Say($"ride the moving floor to {Named("Moving floor").transform.position}");
Touch("Moving floor", "OnCollisionExit");
RollTo("Finish");
Touch("Finish", "OnTriggerStay");
Say("stay on the finish");
Touch("Finish", "OnTriggerExit");
Say("leave the finish");
RollTo("Banana 3");
RollTo("Finish");
while (SceneManager.GetActiveScene().name == "Level 1")
{
    Engine.Frame();
}
Show();

// Rolls the ball to the named object by movement input, touches it, then brakes.
void RollTo(string name, string contact = "OnTriggerEnter")
{
    var target = Named(name).transform;
    while (Vector3.Distance(ball.transform.position, target.position) > 0.5f)
    {
        Steer(target.position - ball.transform.position);
    }
    Touch(name, contact);
    while (rb.velocity.magnitude > 0.2f)
    {
        Steer(-rb.velocity);
    }
    Steer(Vector3.zero);
    Say($"roll to {name}");
}

void Steer(Vector3 direction)
{
    ball.SendMessage("OnMovement", new InputValue(new Vector2(direction.normalized.x, direction.normalized.z)));
    Engine.Frame();
}

void Say(string action)
{
    System.Console.WriteLine($"> {action}: ball at {ball.transform.position}");
    Show();
}
