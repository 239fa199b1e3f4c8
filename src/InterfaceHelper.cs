using System.Collections.Generic;
using UnityEngine;

public static class InterfaceHelper {
	// Every active MonoBehaviour that implements T (an interface FindObjectsOfType cannot take).
	public static IList<T> FindObjects<T>() {
		List<T> found = new List<T>();
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>()) {
			if (behaviour is T) {
				found.Add((T)(object)behaviour);
			}
		}
		return found;
	}
}
