using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Player
{
	/// <summary>Starts the game and runs frames at 30 a second, executing the lines typed on standard input between frames.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var host = new Host();
			var lines = new ConcurrentQueue<string>();
			var reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
				lines.Enqueue("quit");
			}) { IsBackground = true };

			host.Start();
			reader.Start();
			while (!host.Quit)
			{
				while (!host.Quit && lines.TryDequeue(out string line))
				{
					string output = host.Execute(line);
					if (output.Length > 0) Console.WriteLine(output);
				}
				if (host.Quit) break;
				Frames.Step();
				if (Frames.QuitRequested) { host.Execute("quit"); break; }
				Thread.Sleep((int)(Frames.DeltaTime * 1000));
			}
			return 0;
		}
	}
}
