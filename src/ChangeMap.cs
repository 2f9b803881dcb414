using UnityEngine;

public class ChangeMap : MonoBehaviour {

	/// <summary>
	/// Liga a camera do minimapa
	/// </summary>
	public void goChangeMap () {
		GameObject.Find ("CameraMapa").GetComponent<Camera> ().enabled = true;
	}
}
