using UnityEngine;
using UnityEngine.UI;

// The start: plays one run as a player would, printing what the screen shows.
Scenes.Register();
Scenes.Load("Menu");
Scenes.Show();

var menu = Object.FindFirstObjectByType<MenuController>();
menu.SelectHarambe();
Object.FindFirstObjectByType<Slider>().value = 0.5f;
Object.FindFirstObjectByType<AudioOption>().SaveVolume();
Scenes.Show();

menu.GoToLevel1();
Engine.Frame(2);
Scenes.Show();
System.Console.WriteLine($"  Ball skin: {Object.FindFirstObjectByType<MeshRenderer>().material.name}");
