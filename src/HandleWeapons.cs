/*
 * Reports the two held item types as a LoadoutStruct value copy, so changing that copy leaves the
 * component's fields unchanged.
 */
using UnityEngine;

public class HandleWeapons : MonoBehaviour {

	public struct LoadoutStruct {
		public ItemType itemType1;
		public ItemType itemType2;
	}

	public ItemType itemType1;
	public ItemType itemType2;

	public LoadoutStruct GetPlayerLoadout () {
		LoadoutStruct loadout;
		loadout.itemType1 = itemType1;
		loadout.itemType2 = itemType2;
		return loadout;
	}
}
