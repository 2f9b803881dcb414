/*
 * Holds a car's lap count and two pass flags, with no logic.
 */
using UnityEngine;

public class ContaVoltas : MonoBehaviour {

	public int voltas;
	public bool passouAntes;
	public bool passouDepois;
}
