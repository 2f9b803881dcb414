/*
 * Every LateUpdate moves the object a fraction suavidade of the remaining distance toward target.
 * Without a target it stays put.
 */
using UnityEngine;

public class CameraSmoothFollow : MonoBehaviour {

	public Transform target;
	public float suavidade = 0.5f;

	void LateUpdate () {
		if (target != null) {
			transform.position = Vector3.Lerp (transform.position, target.position, suavidade);
		}
	}
}
