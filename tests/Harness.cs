// Starts each test on a fresh device: an empty world, its own PlayerPrefs file, new singletons
// and stand-ins, and the host's scenes registered.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	public static void Start(string scene = null)
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json"));
		PlayerPrefs.Reload();
		foreach (Type t in new[] { typeof(UserProfile), typeof(AchievementMgr), typeof(FacebookManager) })
		{
			t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		GlobalData.IsLevelup = false;
		GlobalData.useFacebook = false;
		GlobalData.LoadNextScene = null;
		Application.systemLanguage = SystemLanguage.English;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		UnityPlayer.Reset();
		FB.Reset();
		AdMobPlugin.Reset();
		Scenes.Register();
		if (scene != null) Engine.LoadScene(scene);
	}

	// No script threw while the test ran.
	public static void NoErrors()
	{
		Assert.Empty(Engine.exceptions);
	}
}
