/*
 * A static event raised by CallShopCaseDestroyed when anything subscribes; ClearAllStatics drops
 * every subscriber.
 */
using UnityEngine;

public class ShopCaseBehavior : MonoBehaviour {

	public static event System.Action OnShopBroken;

	public static void CallShopCaseDestroyed () {
		if (OnShopBroken != null) {
			OnShopBroken ();
		}
	}

	public static void ClearAllStatics () {
		OnShopBroken = null;
	}
}
