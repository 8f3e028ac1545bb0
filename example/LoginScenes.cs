// The title ("login"), the loading screen ("loading"), the empty "result" and the Facebook test
// screen ("fbtest"). The title's cameras sit at (640, -360): its art is laid out in pixels from
// the top left, as UILogin places the title text.
using UnityEngine;

public static class LoginScenes
{
	/// <summary>
	/// Each name maps to the builder that Engine.LoadScene runs for it; "result" gets only a
	/// camera, with no position given.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("login", Login);
		Engine.RegisterScene("loading", Loading);
		Engine.RegisterScene("result", () => Build.Camera("Main Camera", 360));
		Engine.RegisterScene("fbtest", FBTestScreen);
	}

	static void Login()
	{
		Build.Camera("Main Camera", 360, 640, -360);
		exAtlas atlas = Build.Atlas("login", 256, 64, "bg", "touchtostart", "jalridex");
		Build.Sprite("bg", null, atlas, "bg", 640, -360);

		GameObject root = Build.Obj("UILogin");
		UILogin ui = root.AddComponent<UILogin>();
		ui.libtest = Build.Obj("LibTest").AddComponent<LibTest>();
		ui.fbstate = Build.Obj("fbstate", root.transform).AddComponent<GUIText>();

		// Handlers are passed as strings naming UILogin methods, so renaming one breaks its button
		// without a compile error.
		ui.btnPlay = Build.Button("btnPlay", root.transform, 640, -560, ui, "OnBtnLogin", 240);
		Build.Text("label", ui.btnPlay.transform, 0, 0).gameObject.AddComponent<exFontLocalize>().index = 2;
		ui.btnFBLogin = Build.Button("btnFBLogin", root.transform, 640, -650, ui, "OnBtnFBLogin", 240);
		ui.btnText = Build.Font("text", ui.btnFBLogin.transform, 0, 0, "FB_LOGIN");
		Build.Button("btnLogout", root.transform, 1180, -40, ui, "OnBtnLogout");
		Build.Button("btnTest", root.transform, 1180, -110, ui, "OnBtnTest");

		exSprite touch = Build.Sprite("touchtostart", root.transform, atlas, "touchtostart", 640, -460);
		// The sprite gets one clip per language suffix, and its localizing component is told it
		// drives an animation.
		Build.Animation(touch.gameObject, "touchtostart_ko", "touchtostart_en");
		touch.gameObject.AddComponent<exSpriteLocalize>().isAnimation = true;
		ui.touchtostart = touch.gameObject;

		// The panel is switched off only after its message text is built under it, so it starts
		// hidden with the child in place.
		ui.LoadingPanel = Build.Obj("LoadingPanel", root.transform, 640, -360, -5);
		Build.Font("msg", ui.LoadingPanel.transform, 0, 0);
		ui.LoadingPanel.SetActive(false);

		// Built with no parent, outside the UILogin hierarchy, at the centre like the background.
		ui.jalridex = Build.Sprite("jalridex", null, atlas, "jalridex", 640, -360).gameObject;
	}

	static void Loading()
	{
		Build.Camera("Main Camera", 360, 640, -360);
		Build.Text("loading", null, 640, -360).gameObject.AddComponent<exFontLocalize>().index = 1;
		LoadingScene scene = Build.Obj("LoadingScene").AddComponent<LoadingScene>();
		// The tip line sits 260 px below the loading text (-620 against -360).
		scene.TipText = Build.Text("TipText", null, 640, -620);
	}

	static void FBTestScreen()
	{
		Build.Camera("Main Camera", 360);
		Build.Obj("FBTest").AddComponent<FBTest>();
	}
}
