/*
 * Parses the JSON level file once, on the first GetLevelData call, into nested lists of LevelData
 * that later calls index without parsing again. Load walks each data level's entries and reads
 * their planets and option items field by field. ReadVector turns each two-number array into a
 * Vector2.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Reads the Resources text "LevelData": an array of data levels, each a list of entries with
/// "planets" and "optionItems".
/// </summary>
public class LevelDataInfo : MonoBehaviour
{
	List<List<LevelData>> levels;

	public List<LevelData> GetLevelData(int level)
	{
		if (levels == null)
		{
			Load();
		}
		// level is the position in the top-level array; an index past the end throws.
		return levels[level];
	}

	void Load()
	{
		TextAsset text = Resources.Load("LevelData") as TextAsset;
		levels = new List<List<LevelData>>();
		foreach (List<object> level in (List<object>)MiniJSON.Json.Deserialize(text.text))
		{
			List<LevelData> entries = new List<LevelData>();
			foreach (Dictionary<string, object> entry in level)
			{
				LevelData data = new LevelData();
				foreach (Dictionary<string, object> p in (List<object>)entry["planets"])
				{
					LPEditPlanet planet = new LPEditPlanet();
					planet.position = ReadVector(p["position"]);
					// MiniJSON gives whole numbers as long and others as double, so fields are
					// converted rather than cast; 3 and 3.0 both become 3 here.
					planet.size = Convert.ToInt32(p["size"]);
					planet.speed = Convert.ToSingle(p["speed"]);
					planet.theme = Convert.ToInt32(p["theme"]);
					planet.starAngle = Convert.ToSingle(p["starAngle"]);
					planet.starCount = Convert.ToInt32(p["starCount"]);
					planet.starGap = Convert.ToInt32(p["starGap"]);
					planet.starOffset = Convert.ToInt32(p["starOffset"]);
					// Booleans arrive as bool and are cast directly; a missing key or a value of
					// another type throws.
					planet.hasBox = (bool)p["hasBox"];
					planet.itemType = Convert.ToInt32(p["itemType"]);
					data.planets.Add(planet);
				}
				foreach (Dictionary<string, object> o in (List<object>)entry["optionItems"])
				{
					LPEditOptionItem item = new LPEditOptionItem();
					item.type = (bool)o["type"];
					item.position = ReadVector(o["position"]);
					data.optionItems.Add(item);
				}
				entries.Add(data);
			}
			levels.Add(entries);
		}
	}

	static Vector2 ReadVector(object value)
	{
		List<object> xy = (List<object>)value;
		return new Vector2(Convert.ToSingle(xy[0]), Convert.ToSingle(xy[1]));
	}
}
