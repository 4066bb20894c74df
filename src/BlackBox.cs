/*
 * Keeps values in a static keyed store along with the string form of each value's hash code taken
 * at write time. On read it recomputes the hash, logs an error and invokes onCheater with the key
 * when the two differ.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BlackBox {
    public delegate void OnCheater(string key);
    
    public static OnCheater onCheater;
    
	private static Dictionary<string, object> values = new Dictionary<string, object>();
	
	private static Dictionary<string, string> hashes = new Dictionary<string, string>();
	
	public static void Set<T>(string key, T value) {
		values[key] = value;
		hashes[key] = value.GetHashCode().ToString();
	}
	
	public static T Get<T>(string key) {
		// An unknown key throws KeyNotFoundException, and a stored value that is not a T throws
		// InvalidCastException.
		T val = (T)values[key];
		var hash = hashes[key];
		if (val.GetHashCode().ToString() != hash) {
			Debug.LogError("VALUE MISMATCH. CHEATZOR!");
			onCheater(key);
		}
		return val;
	}
}
