/*
 * SetLayerRecursively gives an object and all its descendants one layer, depth first.
 * setEulerAngleY replaces only the Y angle and keeps X and Z.
 */
using UnityEngine;

public class Util {

	public static void SetLayerRecursively (GameObject obj, int layer) {
		obj.layer = layer;
		foreach (Transform filho in obj.transform) {
			SetLayerRecursively (filho.gameObject, layer);
		}
	}

	public static void setEulerAngleY (Transform t, float y) {
		t.eulerAngles = new Vector3 (t.eulerAngles.x, y, t.eulerAngles.z);
	}
}
