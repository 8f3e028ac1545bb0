// The host's part: what Unity's player would do on the phone. It registers the scenes, starts
// the game server stand-in, loads the first scene and runs frames on commands from stdin.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string start = "login";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--facebook") GlobalData.useFacebook = true;
			else if (args[i] == "--test-level") Scenes.testLevel = int.Parse(args[++i]);
			else start = args[i];
		}
		GameServer.Start();
		Scenes.Register();
		Engine.LoadScene(start);

		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			if (line.Trim() == "quit") break;
			string answer = Host.Run(line);
			if (answer.Length > 0) Console.WriteLine(answer);
		}
		GameServer.Stop();
		return 0;
	}
}
