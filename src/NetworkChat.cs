/*
 * Appends each received chat message, plus a newline, to this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkChat : MonoBehaviour {

	public void OnReceiveNewChat (string text) {
		GetComponent<Text> ().text += text + "\n";
	}
}
