// Stand-in for the analytics service: records the views and events the game sends.
using System.Collections.Generic;

public static class AnalysticsManager
{
	public static string[] characterName = { "Rabbit", "Sheep", "Pig", "Squirrel", "Panda", "Chicken", "Penguin", "MoonRabbit" };
	public static string[] boostName = { "Heart", "Arrow", "GoldJelly", "Dash" };

	public static readonly List<string> sent = new List<string>();

	public static void SendAnalysticsView(string view) { sent.Add("view " + view); }

	public static void SendAnalysticsEvent(string category, string action, string label)
	{
		sent.Add("event " + category + " " + action + " " + label);
	}
}
