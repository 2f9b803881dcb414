// O exemplo faz o papel do Unity e do UNET: monta a cena, cria os carros dos jogadores, chama Start,
// Update e LateUpdate, entrega botões e comandos e repassa os SyncVars alterados aos seus hooks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Exemplo {

	/// <summary>
	/// Holds "host", "cliente" or "dedicado". Any value but "cliente" makes new cars servers.
	/// "dedicado" skips the local car and turns off SyncVar hooks.
	/// </summary>
	public static string modo;
	/// <summary>
	/// Commands number cars from 1, so car n is carros[n - 1].
	/// </summary>
	public static List<NetworkPlayer> carros = new List<NetworkPlayer> ();
	/// <summary>
	/// Holds the last value Sincroniza saw for each SyncVar of each car. A missing key reads as
	/// null, so a bool or int field always differs on its first check.
	/// </summary>
	static Dictionary<(NetworkPlayer, FieldInfo), object> vistos = new ();
	/// <summary>
	/// Holds the unread arguments of the current command line. Valor consumes it from left to
	/// right.
	/// </summary>
	static string resto;
	/// <summary>
	/// NonPublic is included so that private Start, Update, commands and hooks can be invoked.
	/// </summary>
	const BindingFlags membros = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// Argumentos: host, cliente ou dedicado; nome do jogador; cor RRGGBB
	static void Main (string[] args) {
		// Fewer than three arguments throw here. A bad colour leaves corPrincipal as a default
		// Color and the false result is ignored.
		Principal.nomePrincipal = args [1];
		ColorUtility.TryParseHtmlString ("#" + args [2], out Principal.corPrincipal);
		MontaCena (args [0]);
		if (modo != "dedicado") {
			// A dedicated server has no local player.
			Entra (true);
		}
		// The loop starts with an empty line, so the first frame and printout happen before any
		// input. The loop ends when ReadLine returns null at the end of input.
		for (string linha = ""; linha != null; linha = Console.ReadLine ()) {
			try {
				Executa (linha);
			} catch (Exception e) {
				// Methods called by reflection wrap their exceptions in TargetInvocationException,
				// so the inner message is the useful one.
				Console.WriteLine ("erro: " + (e.InnerException ?? e).Message);
			}
			// Every line, even an unknown or failing one, advances one frame and prints the state.
			Quadro ();
			Mostra ();
		}
	}

	/// <summary>
	/// The GameObject constructor puts the object in the scene list. A null pai leaves it at the
	/// root.
	/// </summary>
	static GameObject Novo (string nome, GameObject pai = null, string tag = null) {
		GameObject obj = new GameObject (nome);
		obj.transform.SetParent (pai?.transform);
		obj.tag = tag;
		return obj;
	}

	// Carrega a cena, sempre a partir de uma cena vazia
	public static void MontaCena (string m) {
		// All shared static state is cleared so that repeated calls, as in the tests, start from
		// nothing.
		modo = m;
		GameObject.cena.Clear ();
		carros.Clear ();
		vistos.Clear ();
		GameObject pista = Novo ("pista");
		for (int i = 1; i <= 9; i++) {
			Novo ("startPos (" + i + ")", pista, "start-pos");
		}
		Novo ("network_pista");
		Novo ("nome_pista").AddComponent<TextMesh> ();
		Novo ("MainCamera", null, "MainCamera").AddComponent<Camera> ().gameObject.AddComponent<CameraSmoothFollow> ();
		Novo ("CameraMapa").AddComponent<Camera> ().gameObject.AddComponent<CameraSmoothFollow> ();
		// multiplayer is nested under CameraNetwork because NetworkStartScene looks it up through
		// that camera.
		GameObject telaMultiplayer = Novo ("multiplayer", Novo ("CameraNetwork").AddComponent<Camera> ().gameObject);
		Novo ("voltas", telaMultiplayer).AddComponent<TextMesh> ();
		Novo ("ok", telaMultiplayer).SetActive (false);
		Novo ("aguarde", telaMultiplayer).SetActive (false);
		Novo ("NetworkChat").AddComponent<Text> ().gameObject.AddComponent<NetworkChat> ();
		Novo ("mapa2").AddComponent<ChangeMap> ();
		Novo ("NetworkManager").AddComponent<NetworkManager> ();
		Novo ("carroNetworkDedicated").AddComponent<NetworkServerDedicated> ();
		// AddComponent runs Principal.Awake here, which reads the track names. The two flags below
		// are set only after NetworkStartScene is attached.
		NetworkStartScene networkStartScene = Novo ("Principal").AddComponent<Principal> ().gameObject.AddComponent<NetworkStartScene> ();
		networkStartScene.StartAsServer = modo != "cliente";
		networkStartScene.StartAsDedicatedServer = modo == "dedicado";
	}

	// Cria o carro de um jogador que entra e chama seu Start
	public static NetworkPlayer Entra (bool local) {
		GameObject carro = Novo ("carro", null, "carro");
		NetworkPlayer networkPlayer = carro.AddComponent<NetworkPlayer> ();
		networkPlayer.isLocalPlayer = local;
		// Each car's isServer follows the process mode, not whether the car is local.
		networkPlayer.isServer = modo != "cliente";
		carro.AddComponent<MoveCar> ();
		carro.AddComponent<ContaVoltas> ();
		carro.AddComponent<AudioListener> ().enabled = false;
		Novo ("Carro", Novo ("f1carroCap", carro)).AddComponent<MeshRenderer> ().material = new Material (new Shader ());
		Novo ("PlayerName", carro).AddComponent<TextMesh> ().gameObject.AddComponent<MeshRenderer> ();
		carros.Add (networkPlayer);
		// This records the initial SyncVar values without hooks, so the next Quadro fires hooks
		// only for values that really change.
		Sincroniza (networkPlayer, false);
		// Start is called by hand after every component is attached, because AddComponent only
		// runs Awake.
		Chama (networkPlayer, "Start");
		return networkPlayer;
	}

	// "entra", ou "N Membro args": chama o método do carro N ou ajusta seu campo
	public static void Executa (string linha) {
		// The line is split into at most three parts, so "2 CmdSendChat Bia: oi" gives "2",
		// "CmdSendChat" and "Bia: oi".
		string[] partes = linha.Split (' ', 3);
		int n;
		if (partes [0] == "entra") {
			Entra (false);
		} else if (int.TryParse (partes [0], out n) && n >= 1 && n <= carros.Count && partes.Length > 1) {
			resto = partes.Length > 2 ? partes [2] : "";
			// When a method and a field share the name, the method is used.
			MethodInfo metodo = typeof (NetworkPlayer).GetMethod (partes [1], membros);
			FieldInfo campo = typeof (NetworkPlayer).GetField (partes [1], membros);
			if (metodo != null) {
				metodo.Invoke (carros [n - 1], metodo.GetParameters ().Select (p => Valor (p.ParameterType)).ToArray ());
			} else if (campo != null) {
				campo.SetValue (carros [n - 1], Valor (campo.FieldType));
			} else {
				Console.WriteLine ("membro desconhecido: " + partes [1]);
			}
		} else if (linha != "") {
			Console.WriteLine ("linha desconhecida: " + linha);
		}
	}

	/// <summary>
	/// A string takes all of resto, so it only works as the last argument. A primitive takes one
	/// space-separated word. Any other type is built from its first public constructor, and that
	/// constructor's parameters are parsed the same way: "1 2 3" for Vector3 becomes three floats.
	/// A missing or malformed word makes Convert throw.
	/// </summary>
	static object Valor (Type tipo) {
		if (tipo == typeof (string)) {
			string texto = resto;
			resto = "";
			return texto;
		}
		if (tipo.IsPrimitive) {
			string[] partes = resto.Split (' ', 2);
			resto = partes.Length > 1 ? partes [1] : "";
			return Convert.ChangeType (partes [0], tipo, CultureInfo.InvariantCulture);
		}
		ConstructorInfo construtor = tipo.GetConstructors () [0];
		return construtor.Invoke (construtor.GetParameters ().Select (p => Valor (p.ParameterType)).ToArray ());
	}

	/// <summary>
	/// If no method has that name, GetMethod returns null and the call throws
	/// NullReferenceException.
	/// </summary>
	static void Chama (object obj, string metodo, params object[] args) {
		obj.GetType ().GetMethod (metodo, membros).Invoke (obj, args);
	}

	// Um quadro: Update dos carros, LateUpdate das cameras, hooks dos SyncVars alterados
	public static void Quadro () {
		foreach (NetworkPlayer carro in carros) {
			Chama (carro, "Update");
		}
		// The cameras update after the cars so that they follow the positions from this frame.
		Chama (Acha<CameraSmoothFollow> ("MainCamera"), "LateUpdate");
		Chama (Acha<CameraSmoothFollow> ("CameraMapa"), "LateUpdate");
		foreach (NetworkPlayer carro in carros) {
			// A dedicated server still records changes here, but never runs hooks.
			Sincroniza (carro, modo != "dedicado");
		}
	}

	/// <summary>
	/// A hook receives the new value, which is already stored in the field.
	/// </summary>
	static void Sincroniza (NetworkPlayer carro, bool chamaHooks) {
		foreach (FieldInfo campo in typeof (NetworkPlayer).GetFields (membros)) {
			SyncVarAttribute syncVar = campo.GetCustomAttribute<SyncVarAttribute> ();
			object valor = campo.GetValue (carro);
			if (syncVar != null && !Equals (vistos.GetValueOrDefault ((carro, campo)), valor)) {
				vistos [(carro, campo)] = valor;
				if (chamaHooks) {
					Chama (carro, syncVar.hook, valor);
				}
			}
		}
	}

	/// <summary>
	/// A missing object name ends in a NullReferenceException.
	/// </summary>
	public static T Acha<T> (string nome) {
		return GameObject.Find (nome).GetComponent<T> ();
	}

	static void Mostra () {
		foreach (NetworkPlayer c in carros) {
			// The printed car number is the same one that commands use.
			Console.WriteLine ($"carro {carros.IndexOf (c) + 1}: {c.transform.Find ("PlayerName").GetComponent<TextMesh> ().text} cor {ColorUtility.ToHtmlStringRGB (c.color)} pista {c.syncNomePista} iniciou {c.syncGameStarted} ok {c.syncPlayerOk} pontos {c.syncPontos} total {c.syncTotal} tempo {c.syncTempo}");
		}
		string[] cameras = { "MainCamera", "CameraNetwork", "CameraMapa" };
		Console.WriteLine ($"pista {Acha<TextMesh> ("nome_pista").text} ({GameObject.FindGameObjectsWithTag ("peca-pista").Length} peças), voltas {Acha<TextMesh> ("voltas").text}, cameras {string.Join (" ", cameras.Where (n => Acha<Camera> (n).enabled))}, ok {GameObject.Find ("ok").activeSelf}, aguarde {GameObject.Find ("aguarde").activeSelf}");
		// Chat newlines become " | " so that the whole state stays on one line.
		Console.WriteLine ($"chat: {Acha<Text> ("NetworkChat").text?.Replace ("\n", " | ")} Valendo {Principal.Valendo} rede {Acha<NetworkManager> ("NetworkManager").isNetworkActive}");
	}
}
