/*
 * Looks up, once on first use, the index and bit mask of each named layer, and offers checks on
 * masks and on a GameObject's layer.
 */
using UnityEngine;
using UnityEngine.UI;
public static class LayerHelper
{
	public const string Root = "Root";
	public const string Floor = "Floor";
	public const string Player = "Player";
	public const string Items = "Items";
	public const string UIHiden = "UIHiden";
	public const string Enemy = "Enemy";

	public static int RootLayer { get; private set; }
	public static int FloorLayer { get; private set; }
	public static int PlayerLayer { get; private set; }
	public static int ItemsLayer { get; private set; }
	public static int UIHidenLayer { get; private set; }
	public static int EnemyLayer { get; private set; }

	public static int RootLayerIndex { get; private set; }
	public static int FloorLayerIndex { get; private set; }
	public static int PlayerLayerIndex { get; private set; }
	public static int ItemsLayerIndex { get; private set; }
	public static int UIHidenLayerIndex { get; private set; }
	public static int EnemyLayerIndex { get; private set; }

	static LayerHelper()
	{
		// NameToLayer gives -1 for a name missing from the project's layers, and GetMask then
		// yields 0 for it.
		RootLayerIndex = LayerMask.NameToLayer(Root);
		FloorLayerIndex = LayerMask.NameToLayer(Floor);
		PlayerLayerIndex = LayerMask.NameToLayer(Player);
		ItemsLayerIndex = LayerMask.NameToLayer(Items);
		UIHidenLayerIndex = LayerMask.NameToLayer(UIHiden);
		EnemyLayerIndex = LayerMask.NameToLayer(Enemy);

		RootLayer = LayerMask.GetMask(Root);
		FloorLayer = LayerMask.GetMask(Floor);
		PlayerLayer = LayerMask.GetMask(Player);
		ItemsLayer = LayerMask.GetMask(Items);
		UIHidenLayer = LayerMask.GetMask(UIHiden);
		EnemyLayer = LayerMask.GetMask(Enemy);
	}

	public static bool CheckInclude(int target, int layerMask)
	{
		// True when every bit of layerMask is set in target; for example target 0b1010 with
		// layerMask 0b0010 is true, and layerMask 0 is always true.
		return (target & layerMask) == layerMask;
	}

	public static bool CheckLayer(this GameObject go, int layerIndex)
	{
		// Compares with a layer index such as PlayerLayerIndex, not a mask.
		return go.layer == layerIndex;
	}
}
