// The game ("scene00").
using UnityEngine;

public static class GameScene
{
	public static void Register()
	{
		Engine.RegisterScene("scene00", Game);
	}

	static void Game()
	{
		Build.Camera("Main Camera", 360);
	}
}
