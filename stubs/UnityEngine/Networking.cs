// Substituto (stand-in) do UNET do Unity, para rodar os scripts do jogo fora do Unity.
// Sem rede: quem faz o papel do Unity ajusta isServer e isLocalPlayer, chama os comandos e os hooks.
using System;

namespace UnityEngine.Networking {

	public class NetworkBehaviour : MonoBehaviour {
		public bool isServer;
		public bool isLocalPlayer;
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute {
		public string hook;
	}

	public class CommandAttribute : Attribute {
	}

	public class NetworkManager : MonoBehaviour {
		public bool isNetworkActive = true;

		public void StopClient () {
			isNetworkActive = false;
		}
	}
}
