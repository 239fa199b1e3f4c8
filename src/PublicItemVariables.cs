/*
 * Keeps two in-memory sets of item names. Items are set through the Items enum but queried by
 * plain string. SaveItemData writes both sets to PlayerPrefs as comma-joined strings, and
 * LoadItemData rebuilds them by splitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Which customization items are unlocked and purchased, by item name.
public static class PublicItemVariables {

	public enum Items {
		duopusHat, blobfishHat, boglinHat, markiplierMustache, septicEyeHat, lordMinionHat, muyskermHat,
		poisonApple, bessieMask, seventiesHeadband, eldritchStaff, lonelyAstronaut,
		horsemanAttire, squashMask, cornMask, pumpkinMask, appleMask,
		sugarPlumAttire, sugarPlumHair, sugarPlumHat, nutCrackerMask1, nutCrackerMask2, nutCrackerMask3, nutCrackerMask4,
		aztecEagleHat, aztecJaguarHat, aztecSunCrown, aztecTurquoiseMask,
		chickMask, rabbitMask, duckMask, lambMask,
		SharkCatHat, igpHat, icyHat
	}

	static HashSet<string> unlocked = new HashSet<string> ();
	static HashSet<string> purchased = new HashSet<string> ();

	public static void SetUnlocked (Items item, bool state) {
		Set (unlocked, item, state);
	}

	public static void SetPurchased (Items item, bool state) {
		Set (purchased, item, state);
	}

	/// <summary>
	/// The string must match an enum member's name exactly, case included, e.g. "poisonApple".
	/// </summary>
	public static bool CheckUnlocked (string name) {
		return unlocked.Contains (name);
	}

	public static bool CheckPurchased (string name) {
		return purchased.Contains (name);
	}

	/// <summary>
	/// With writeToDisk false, the strings stay staged in PlayerPrefs until a later Save.
	/// </summary>
	public static void SaveItemData (bool writeToDisk) {
		PlayerPrefs.SetString ("unlockedItems", string.Join (",", unlocked));
		PlayerPrefs.SetString ("purchasedItems", string.Join (",", purchased));
		if (writeToDisk) {
			PlayerPrefs.Save ();
		}
	}

	/// <summary>
	/// Replaces both sets with new ones built from storage.
	/// </summary>
	public static void LoadItemData () {
		unlocked = Load ("unlockedItems");
		purchased = Load ("purchasedItems");
	}

	/// <summary>
	/// Empties memory and the stored keys, then flushes to disk.
	/// </summary>
	public static void DeleteItemData () {
		unlocked.Clear ();
		purchased.Clear ();
		PlayerPrefs.DeleteKey ("unlockedItems");
		PlayerPrefs.DeleteKey ("purchasedItems");
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Adds or removes the enum member's name, so setting twice or clearing an absent item has no
	/// further effect.
	/// </summary>
	static void Set (HashSet<string> items, Items item, bool state) {
		if (state) {
			items.Add (item.ToString ());
		} else {
			items.Remove (item.ToString ());
		}
	}

	static HashSet<string> Load (string key) {
		// A missing key yields an empty string, which RemoveEmptyEntries turns into an empty set
		// rather than one holding "".
		return new HashSet<string> (PlayerPrefs.GetString (key, string.Empty).Split (new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
	}
}
