/*
 * Serializable data for one weapon mod entry in a panel: its name, sprite, mod and status ids, and
 * translation flags.
 */
using UnityEngine;

[System.Serializable]
public class WeaponModPanelElement
{
	public string elementName;
	public Sprite elementSprite;
	public int modId;
	public int statusId;
	/// <summary>
	/// Translated is kept apart from translatable so each entry can record whether its name has
	/// been translated yet.
	/// </summary>
	public bool translatable;
	bool translated;

	public bool Translated
	{
		get	{	return translated;		}
		set	{	translated = value;		}
	}

	public WeaponModPanelElement(string _elementName, Sprite _elementSprite, int _modId, int _statusId)
	{
		elementName		= _elementName;
		elementSprite	= _elementSprite;
		modId			= _modId;
		statusId		= _statusId;
	}
}
