// The start: does Unity's part. It builds the scene, runs the frames (60 a second) and turns the commands typed on
// standard input, one a line, into clicks, taps and keys. Optional argument: the screen size, e.g. 1440x1920.
using System;
using UnityEngine;

var size = (args.Length > 0 ? args[0] : "1080x1920").Split('x');
Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
var session = new Session(Console.Out);
string line;
while ((line = Console.ReadLine()) != null && session.Execute(line))
{
}
