// The start: runs the scene in the engine stand-in's player loop and reads one command a line from
// standard input, printing what the screen shows after each.
using UnityEngine;

Scene scene = Scene.Build();
PlayerLoop.Frame();
Console.WriteLine(scene.Screen());
for (string line; (line = Console.ReadLine()) != null; )
	Console.WriteLine(scene.Command(line) ? scene.Screen() : "commands: play, tap, e, wait SECONDS");
