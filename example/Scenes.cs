// The scene registry: each scene the game loads, built as its Unity scene would be, and the
// Resources assets (prefabs, atlases, textures) the scripts load by name.
using UnityEngine;

public static class Scenes
{
	// The data level that "--test-level N" plays in scene00, or -1 for a normal run.
	public static int testLevel = -1;

	static bool registered;

	public static void Register()
	{
		if (registered) return;
		registered = true;
		LoginScenes.Register();
		LobbyScene.Register();
		GameScene.Register();
	}
}
