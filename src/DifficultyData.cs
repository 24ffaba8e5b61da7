/*
 * Holds a difficulty's numeric id and its display name, both set by the constructor.
 */
using UnityEngine;

public class DifficultyData {

	public int id;
	public string translatedName;

	public DifficultyData(int _id, string _translatedName)
    {
        id = _id;
        translatedName = _translatedName;
    }
}
