// The scene registry: each scene the game loads, built as its Unity scene would be, and the
// Resources assets (prefabs, atlases, textures) that more than one scene loads by name.
using UnityEngine;

public static class Scenes
{
	// The data level entry that "--test-level N" plays in scene00, or -1 for a normal run.
	public static int testLevel = -1;

	// The localized art exSpriteLocalize takes its elements from.
	public static readonly string[] localizedElements = { "touchtostart" };

	static bool registered;

	public static void Register()
	{
		if (registered) return;
		registered = true;

		exAtlas title = Build.Atlas("title", 512, 128, "title_text");
		Resources.Register("title_text_en", Build.Prefab("title_text_en", go => go.AddComponent<exSprite>().SetSprite(title, 0)));
		Resources.Register("LocalizeAtlas_en", Build.Atlas("LocalizeAtlas_en", 256, 64, localizedElements));

		string[] animals = GlobalData.Instance().animalName;
		exAtlas animalAtlas = Build.Atlas("animals", 128, 128, animals);
		for (int i = 0; i < animals.Length; i++)
		{
			int index = i;
			Resources.Register("Animals/" + animals[i], Build.Prefab(animals[i], go =>
			{
				go.AddComponent<exSprite>().SetSprite(animalAtlas, index);
				Build.Animation(go, "stand", "jump", "eating", "dead");
			}));
		}

		LoginScenes.Register();
		LobbyScene.Register();
		GameScene.Register();
	}
}
