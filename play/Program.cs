// A short example that does the host's part: it starts the scene named on the command line and
// reads input lines: "click X Y", "drag X1 Y1 X2 Y2", "type TEXT" (with \b for a backspace), "load SCENE" and "show".
// It prints the active scene and the screen at every "show" and at the end of the input.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

var player = new Player(typeof(Guerra2D.MilitaryWarGame).Assembly);
player.Start(args.Length > 0 ? args[0] : "RockDrill");
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    float N(int i) => float.Parse(words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)[i], CultureInfo.InvariantCulture);
    switch (words[0])
    {
        case "click": player.Click(N(0), N(1)); break;
        case "drag": player.Drag(N(0), N(1), N(2), N(3)); break;
        case "type": player.Type(Regex.Unescape(words.Length > 1 ? words[1] : "")); break;
        case "load": player.Load(words[1]); break;
        case "show": Show(); break;
        case "": break;
        default: Console.WriteLine("? " + line); break;
    }
}
Show();

void Show()
{
    Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
    foreach (var item in player.Screen)
        Console.WriteLine(item);
}
