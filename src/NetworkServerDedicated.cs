using UnityEngine;

public class NetworkServerDedicated : MonoBehaviour {

	/// <summary>
	/// Informa a pista escolhida a todos os carros
	/// </summary>
	public void MostraPista () {
		GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
		foreach (GameObject carro in carros) {
			carro.GetComponent<NetworkPlayer> ().syncNomePista = Principal.nomesPistas [Principal.nPista];
		}
	}
}
