using System.Collections.Generic;

/// <summary>
/// One entry of a data level: eleven planets, the last being where the next level starts, and
/// its option items.
/// </summary>
public class LevelData
{
	public List<LPEditPlanet> planets = new List<LPEditPlanet>();
	public List<LPEditOptionItem> optionItems = new List<LPEditOptionItem>();
}
