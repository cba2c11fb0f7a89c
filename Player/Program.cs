// The start: builds the scene and runs the engine stand-in's frame loop on commands read from standard input
// (tap, hold, release, click NAME, wait S, pause, resume, back, show, quit).
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start();
		string line;
		while ((line = Console.ReadLine()) != null && Host.Do(line))
		{
		}
	}
}
