// The title ("login"), the loading screen ("loading"), the empty "result" and the Facebook test
// screen ("fbtest").
using UnityEngine;

public static class LoginScenes
{
	public static void Register()
	{
		Engine.RegisterScene("login", Login);
		Engine.RegisterScene("loading", Loading);
		Engine.RegisterScene("result", () => Build.Camera("Main Camera", 360));
		Engine.RegisterScene("fbtest", () => Build.Camera("Main Camera", 360));
	}

	static void Login()
	{
		Build.Camera("Main Camera", 360);
	}

	static void Loading()
	{
		Build.Camera("Main Camera", 360);
	}
}
