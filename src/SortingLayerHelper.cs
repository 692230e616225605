/*
 * Sorting layer names held as string constants for renderers to refer to by name.
 */
using UnityEngine;
using UnityEngine.UI;
public class SortingLayerHelper
{
	public const string Water = "Water";
	public const string Floor = "Floor";
	public const string Shade = "Shade";
	public const string Barrier = "Barrier";
	public const string Role = "Role";
	public const string Surface = "Surface";
	public const string HUD = "HUD";
}
