using UnityEngine;

public class NetworkStartScene : MonoBehaviour {

	public bool StartAsServer;
	public bool StartAsDedicatedServer;

	public static NetworkStartScene getInstance () {
		return Principal.getInstance ().GetComponent<NetworkStartScene> ();
	}

	/// <summary>
	/// Mostra ao cliente o botão OK da tela multiplayer
	/// </summary>
	public void MostraTelaClientComOk () {
		MostraTelaClient (true);
	}

	/// <summary>
	/// Mostra ao cliente o aviso para aguardar o servidor
	/// </summary>
	public void MostraTelaClientAguarde () {
		MostraTelaClient (false);
	}

	private void MostraTelaClient (bool ok) {
		Transform telaMultiplayer = GameObject.Find ("CameraNetwork").transform.Find ("multiplayer");
		telaMultiplayer.Find ("ok").gameObject.SetActive (ok);
		telaMultiplayer.Find ("aguarde").gameObject.SetActive (!ok);
	}
}
