using System;
using System.Threading;

// The host's part: one frame per line of standard input, one line of output per frame, and the
// headset's frame time at 90 Hz between frames.
Scene GameScene = new Scene();
string Line;
while ((Line = Console.ReadLine()) != null)
{
    Console.WriteLine(GameScene.Frame(Line));
    Thread.Sleep(11);
}
