/*
 * Holds a car's movement flags and speed; stopImediately only zeroes the speed.
 */
using UnityEngine;

public class MoveCar : MonoBehaviour {

	public bool isPrincipal;
	public bool IsBot;
	public float velocidade;

	public void stopImediately () {
		velocidade = 0;
	}
}
