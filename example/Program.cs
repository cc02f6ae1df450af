// Starts the game on the Unity stand-in and runs typed commands (from a file or standard input):
//   frames N | tap X Y | drag X1 Y1 X2 Y2 | press KEY | hold KEY N | back | screen
//   pad (connect a game pad) | stick X Y N (its left stick) | button NAME N (its buttons)
using System;
using System.IO;

static class Program
{
	static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Host host = new Host(Console.Out);
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (!host.Run(line)) Console.WriteLine("? " + line);
			if (UnityEngine.StandIn.Player.QuitRequested)
			{
				Console.WriteLine("the game quit");
				break;
			}
		}
		return 0;
	}
}
