// The lobby ("lobby").
using UnityEngine;

public static class LobbyScene
{
	public static void Register()
	{
		Engine.RegisterScene("lobby", Lobby);
	}

	static void Lobby()
	{
		Build.Camera("Main Camera", 360);
	}
}
