/*
 * Holds inspector-set level choices: one level, ten levels, a single-level flag.
 */
using UnityEngine;

public class TestLevel : MonoBehaviour {

	public int selectedLevel;
	public int[] selectedLevels = new int[10];
	public bool justOne;
}
