/*
 * Keeps one car per connected player in step across a networked race. Name, colour, chosen track,
 * lap count, start flag, chat line and score are SyncVars, and their hooks apply each value to the
 * scene on every instance. The local player sends its name and colour to the server through
 * commands in Start. The server's own local player drives track choice, lap count and race start,
 * and pushes the start flag onto every car's NetworkPlayer in PistaOk and Update. When the start
 * flag changes, the hook swaps cameras, places cars on start positions and clears laps, and
 * CmdTerminou records a finished race in the shared Principal.listPontuacao.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NetworkPlayer : NetworkBehaviour {

	/// <summary>
	/// With a hook set, UNet does not write the received value into the field on clients, which is
	/// why several hooks below assign the field themselves.
	/// </summary>
	[SyncVar(hook = "OnChangePlayerName")] public string syncPlayerName= string.Empty;
	[SyncVar(hook = "OnChangePlayerColor")] public string syncPlayerColor = string.Empty;
	[SyncVar(hook = "OnChangePlayerVoltas")] public int syncPlayerVoltas;
	[SyncVar(hook = "OnChangePlayerOk")] public bool syncPlayerOk;
	[SyncVar(hook = "OnChangeNomePista")] public string syncNomePista = string.Empty;
	[SyncVar(hook = "OnChangeVoltasPista")] public int syncVoltasPista;
	[SyncVar(hook = "OnChangeStartGame")] public bool syncGameStarted;

	[SyncVar(hook = "OnChangePontos")] public int syncPontos;
	[SyncVar(hook = "OnChangeTotal")] public int syncTotal;
	[SyncVar(hook = "OnChangeTempo")] public double syncTempo;

	/// <summary>
	/// Carries only the latest chat line; its hook hands the line to NetworkChat rather than
	/// keeping any history here.
	/// </summary>
	[SyncVar(hook = "OnReceiveNewChat")]
	 string syncChatText;

	/// <summary>
	/// Parsed from syncPlayerColor by OnChangePlayerColor and used as the body material colour.
	/// </summary>
	public Color color;

	/// <summary>
	/// Camera principal
	/// </summary>
	private Camera cameraPrincipal;

	/// <summary>
	/// Camera do network
	/// </summary>
	private Camera cameraNetwork;

	/// <summary>
	/// Camera do Minimapa
	/// </summary>
	private Camera cameraMapa;

	/// <summary>
	/// tela de configuração inicial do jogo, multiplayer
	/// </summary>
	private GameObject telaMultiplayer;

	private NetworkChat networkChat;

	/// <summary>
	/// Set only in Start; it gates the connection history request in CmdSetPlayerColor.
	/// </summary>
	private bool isDedicatedServer = false;

	void Start () {

		GameObject pista = GameObject.Find ("pista");
		// Every car becomes a child of the race track object, whichever side spawned it.
		this.transform.SetParent (pista.transform);

		cameraPrincipal= Camera.main;

		cameraNetwork = GameObject.Find ("CameraNetwork").GetComponent<Camera> ();
		cameraMapa = GameObject.Find ("CameraMapa").GetComponent<Camera> ();
		networkChat = GameObject.Find ("NetworkChat").GetComponent<NetworkChat> ();

		telaMultiplayer = cameraNetwork.transform.Find ("multiplayer").gameObject;

		NetworkStartScene networkStartScene = Principal.getInstance ().GetComponent<NetworkStartScene> ();
		// Treated as a dedicated server when NetworkEventos reports neither server nor client and
		// the start scene asks to start as a dedicated server.
		if (!NetworkEventos.isServer && !NetworkEventos.isClient  && networkStartScene.StartAsServer && networkStartScene.StartAsDedicatedServer) {
			isDedicatedServer = true;
		}

		// Only the owning client's copy becomes the driven car, gets the audio listener, sends its
		// identity to the server and is followed by the main and minimap cameras.
		if (isLocalPlayer) {
			MoveCar carro = this.gameObject.GetComponent<MoveCar> ();
			carro.isPrincipal = true;

			GetComponent<AudioListener> ().enabled = true;

			CmdSetPlayerName (Principal.nomePrincipal);
			CmdSetPlayerColor (ColorUtility.ToHtmlStringRGB(Principal.corPrincipal));

			cameraPrincipal.GetComponent<CameraSmoothFollow> ().target = gameObject.transform;
			cameraMapa.GetComponent<CameraSmoothFollow> ().target = gameObject.transform;

			Transform namePlayer = transform.Find ("PlayerName");
			MeshRenderer playerMeshRenderer = namePlayer.GetComponent<MeshRenderer> ();
			// The player's own floating name label is hidden; the labels on other cars stay
			// visible.
			playerMeshRenderer.enabled = false; //esconde o player name
		}

		// Hooks do not run for the values that arrive with the spawn, so Start applies the current
		// synced values once by hand.
		OnChangePlayerColor (syncPlayerColor);
		OnChangePlayerName (syncPlayerName);

		OnChangeNomePista (syncNomePista);
		if (isLocalPlayer) {
			OnChangeStartGame (syncGameStarted);
		}

	}

	void Update () {

		// The host's own player fills in the track name from Principal.nPista the first time it
		// finds it empty, and the SyncVar then carries that name to clients.
		if (isServer && isLocalPlayer && String.IsNullOrEmpty (syncNomePista)) {
			syncNomePista = Principal.nomesPistas [Principal.nPista];
			OnChangeNomePista (syncNomePista);
		}


		//se alguem quis iniciar a corrida, informa que todos iniciaram a corrida
		if (isServer && isLocalPlayer && syncGameStarted) {
			// Runs every frame once started, so a car whose flag is still false, for example one
			// that connected later, is switched on with its points and time zeroed.
			GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
			foreach(GameObject carro in carros) {
				// Takes the first NetworkPlayer found on the car object.
				NetworkPlayer networkPlayer = carro.GetComponents<NetworkPlayer> () [0];
				if (!networkPlayer.syncGameStarted) {
					networkPlayer.syncGameStarted = true;
					networkPlayer.syncPontos = 0;
					networkPlayer.syncTempo = 0;
				}
			}
		}
		

	}

	/// <summary>
	/// O jogador local ajusta qual a cor do NetworkPlayer
	/// </summary>
	/// <param name="rgb">Rgb.</param>
	[Command]
	void CmdSetPlayerColor(string rgb) {
		syncPlayerColor = rgb;
		OnChangePlayerColor (rgb);

		// Uses whatever syncPlayerName holds at this moment; Start sends the name command before
		// the colour one.
		if (isDedicatedServer) {
			gravaHistoricoConexao (syncPlayerName,syncPlayerColor);	
		}
	}

	/// <summary>
	/// O jogador local ajusta o nome do NetworkPlayer
	/// </summary>
	/// <param name="name">Name.</param>
	[Command]
	void CmdSetPlayerName (string name) {
		syncPlayerName = name;
		OnChangePlayerName (name);
	}

	[Command]
	public void CmdSendChat(string text){
		// A message containing ": pista:" is a track request, not chat: splitting on '"' puts the
		// quoted name in fields[1], so 'x: pista: "abc"' selects track abc. An unknown name
		// changes nothing, and such a message is never shown in chat.
		if ((String.Empty+text).Contains (": pista:")) {
			string[] fields = text.Split (new Char [] {'"'});
			string nomePista = fields.Length > 1 ? fields [1] : String.Empty;

			for (int pista = 0; pista < Principal.nomesPistas.Length; pista++) {
				if( Principal.nomesPistas[pista].Equals(nomePista)){
					Principal.nPista = pista;
					NetworkServerDedicated dedicated = GameObject.Find ("carroNetworkDedicated").GetComponent<NetworkServerDedicated> ();
					dedicated.MostraPista ();
					break;
				}
			}
		} else {
			syncChatText = text;
		}
	}

	[Command]
	public void CmdPlayerOk(bool ok){
		syncPlayerOk = ok;
	}

	[Command]
	public void CmdTerminou(double milliseconds, int voltas){
		Pontuacao pontuacao = new Pontuacao ();
		Principal.listPontuacao.Add (pontuacao);

		// The count after Add is the finishing place, counted from 1, so the first finisher reads
		// pontosPorPosicao[1] and the second reads [2]; total adds onto syncTotal, so points build
		// up over several races.
		int nPontuacao = Principal.listPontuacao.Count;

		pontuacao.pontos = Principal.pontosPorPosicao [nPontuacao];
		pontuacao.total = syncTotal + pontuacao.pontos;
		pontuacao.tempo = TimeSpan.FromMilliseconds (milliseconds);
		pontuacao.carro = this.gameObject;
		pontuacao.networkPlayer = this;
		pontuacao.moveCar = this.GetComponent<MoveCar> ();

		syncPontos = pontuacao.pontos;
		syncTotal = pontuacao.total;
		syncTempo = milliseconds;
	}

	/// <summary>
	/// chamado pelo hook. 
	/// Isso significa que este método é executado em todos os jogadores toda vez que o valor da cor for diferente do que tinha anteriormente
	/// </summary>
	/// <param name="rgb">Rgb.</param>
	void OnChangePlayerColor(string rgb) {
		syncPlayerColor = rgb;
		// The colour travels as hex without '#', as produced by ColorUtility.ToHtmlStringRGB in
		// Start, so the prefix is added before parsing.
		ColorUtility.TryParseHtmlString ("#" + rgb, out color);
		Transform bodyCarro = transform.Find("f1carroCap").Find("Carro");
		MeshRenderer mesh = bodyCarro.GetComponent<MeshRenderer> ();
		Shader shader = mesh.material.shader;
		// A new material with the same shader gives this car its own colour instead of changing a
		// material that other cars may share.
		Material m_Material = new Material(shader);
		m_Material.name = "temp";
		m_Material.color = color;
		mesh.material = m_Material;
	}

	void OnChangePlayerVoltas(int voltas) {
	}

	void OnChangePlayerOk(bool ok) {
		syncPlayerOk = ok;
	}

	/// <summary>
	/// É chamado para trocar o nome ao receber o syncvar do servidor
	/// </summary>
	/// <param name="name">Name.</param>
	void OnChangePlayerName(string name) {
		syncPlayerName = name;
		Transform namePlayer = transform.Find ("PlayerName");
		TextMesh playerName = namePlayer.GetComponent<TextMesh> ();
		playerName.text = name;
	}

	public void OnMoveTo(Vector3 newPosition){
		transform.position = newPosition;
	}

	public void OnRotateTo(Quaternion newRotation){
		transform.rotation = newRotation;
	}

	/// <summary>
	/// Recebe o chat do servidor
	/// </summary>
	/// <param name="serverChatText">Server chat text.</param>
	void OnReceiveNewChat (string serverChatText) {
		networkChat.OnReceiveNewChat (serverChatText);
	}

	/// <summary>
	/// Clears the lap counter and both checkpoint flags, takes the car off bot control and stops it
	/// at once.
	/// </summary>
	public void ResetVoltas(GameObject carro){
		ContaVoltas contaVoltas = carro.GetComponent<ContaVoltas> ();
		contaVoltas.voltas = 0;
		contaVoltas.passouAntes = false;
		contaVoltas.passouDepois = false;

		MoveCar moveCar = carro.GetComponent<MoveCar> ();
		moveCar.IsBot = false;
		moveCar.stopImediately ();
	}

	public void ResetVoltasAll(){
		GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
		foreach (GameObject carro in carros) {
			ResetVoltas (carro);
		}
	}


	/// <summary>
	/// An empty name is ignored. Otherwise every tagged track piece is destroyed and the track is
	/// rebuilt in both the lobby preview and the race track, then the start markers and cars are
	/// placed again.
	/// </summary>
	void OnChangeNomePista (string nome) {

		if (!String.IsNullOrEmpty (nome)) {
			GameObject network_pista = GameObject.Find ("network_pista");
			GameObject pista = GameObject.Find ("pista");
			GameObject textoNomePista = GameObject.Find ("nome_pista");
			textoNomePista.GetComponent<TextMesh> ().text = nome;


			GameObject[] pecasPista = GameObject.FindGameObjectsWithTag ("peca-pista");
			foreach (GameObject pecaPista in pecasPista) {
				Destroy (pecaPista);
			}

			Pista.carregaPista (network_pista, nome);
			Pista.carregaPista (pista, nome);

			Util.SetLayerRecursively (network_pista, network_pista.layer);

			// Fits the preview into a 7 by 8 area using the tighter axis: with 10 rows and 16
			// columns, sizeX is 0.7 and sizeZ is 0.5, so the scale is 0.5 × 0.012 = 0.006.
			float sizeX = 7.0f / Pista.rows;
			float sizeZ = 8.0f / Pista.cols;

			float tam = sizeX;
			if (tam > sizeZ) {
				tam = sizeZ;
			}

			tam = tam * 0.012f;

			network_pista.transform.localScale = new Vector3 (tam, tam, tam);


			// The nine start markers take Pista.Posicao[1] to [9] and the track's starting
			// heading.
			posiciona ("startPos (1)", 1);
			posiciona ("startPos (2)", 2);
			posiciona ("startPos (3)", 3);
			posiciona ("startPos (4)", 4);
			posiciona ("startPos (5)", 5);
			posiciona ("startPos (6)", 6);
			posiciona ("startPos (7)", 7);
			posiciona ("startPos (8)", 8);
			posiciona ("startPos (9)", 9);

			posicionaPlayer ();

		}
	}

	/// <summary>
	/// É chamado pelo servidor ao confirmar para todos as voltas da pista.
	/// </summary>
	/// <param name="voltas">Voltas.</param>
	void OnChangeVoltasPista(int voltas) {
		// Only the server writes the SyncVar, which sends the value to clients; every side updates
		// Principal.voltas and the lobby label.
		if (isServer) {
			syncVoltasPista = voltas;
		}
		Principal.voltas = voltas;
		Transform voltasGUI = telaMultiplayer.transform.Find ("voltas");
		TextMesh voltasPistaText = voltasGUI.GetComponent<TextMesh> ();
		voltasPistaText.text = "" + voltas;

	}

	void OnChangeStartGame(bool val) {
		// The cameras are found again here, so this hook does not depend on Start having run
		// first.
		cameraPrincipal = GameObject.Find("MainCamera").GetComponent<Camera>();
		cameraNetwork = GameObject.Find("CameraNetwork").GetComponent<Camera>();
		cameraMapa = GameObject.Find("CameraMapa").GetComponent<Camera>();
		
		//atualiza no objeto para cada instancia de NetworkPlayer
		syncGameStarted = val;

		// Only the local player's copy reacts. Starting switches to the race camera, changes the
		// map, places the cars, resets all laps and starts the race; stopping returns to the lobby
		// camera and marks this player as not ready.
		if (isLocalPlayer) {
			if (syncGameStarted) {
				cameraNetwork.enabled = false;
				cameraPrincipal.enabled = true;

				ChangeMap changeMap = GameObject.Find ("mapa2").GetComponent<ChangeMap> ();
				changeMap.goChangeMap ();

				posicionaPlayer ();
				ResetVoltasAll ();

				Principal.getInstance ().Iniciar ();
			} else {
				Principal.Valendo = false;

				cameraPrincipal.enabled = false;
				cameraNetwork.enabled = true;
				cameraMapa.enabled = false;

				CmdPlayerOk (false);

				if (!isServer) {
					NetworkStartScene.getInstance ().MostraTelaClientComOk ();
				}
			}
		}
	}




	void OnChangePontos(int pontos){
		syncPontos = pontos;
	}

	void OnChangeTotal(int total){
		syncTotal= total;
	}

	void OnChangeTempo(double milliseconds){
		syncTempo = milliseconds;
	}

	private void posiciona(string nomeCarro, int pos){
		
		GameObject pista = GameObject.Find ("pista");
		Transform transformCarro = pista.transform.Find (nomeCarro);
		transformCarro.localPosition = Pista.Posicao [pos];
		Util.setEulerAngleY(transformCarro, Pista.iniDir);
	}

	private void posicionaPlayer(){
		GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
		GameObject[] starts = GameObject.FindGameObjectsWithTag ("start-pos");
		int c = 0;
		foreach (GameObject carro in carros) {
			c++;
			// c goes up before it is used, so the first car found gets Posicao[1], matching the
			// first start marker; the order is whatever FindGameObjectsWithTag returns.
			carro.transform.position = Pista.Posicao [c];
			Util.setEulerAngleY(carro.transform, Pista.iniDir);
		}
	}

	public void PistaAnterior() {
		
		// Steps back with wrap-around: from index 0 it goes to the last track.
		Principal.nPista--;

		// The track names are loaded only when the list has not been filled yet.
		if (Principal.nomesPistas == null) {
			Principal.nomesPistas = Pista.getNomesPistas ();
		}

		if (Principal.nPista < 0) {
			Principal.nPista = Principal.nomesPistas.Length - 1; //ao subtrair o ultimo recebe -1 então arruma
		}

		syncNomePista = Principal.nomesPistas [Principal.nPista];
		OnChangeNomePista (syncNomePista);
	}

	public void PistaProxima() {
		
		// Steps forward with wrap-around: from the last index it goes back to 0.
		Principal.nPista++;
	
		if (Principal.nomesPistas == null) {
			Principal.nomesPistas = Pista.getNomesPistas ();
		}

		if (Principal.nPista >= Principal.nomesPistas.Length) {
			Principal.nPista = 0; //ao somar o primeiro recebe 1 então arruma
		}

		syncNomePista = Principal.nomesPistas [Principal.nPista];
		OnChangeNomePista (syncNomePista);
	}

	public void PistaVoltasMais() {
		
		Principal.voltas++;
		// Laps stay between 1 and 8; pressing plus at 8 keeps 8 and pressing minus at 1 keeps 1.
		if (Principal.voltas > 8) {
			Principal.voltas = 8;
		}

		OnChangeVoltasPista (Principal.voltas);
	}

	public void PistaVoltasMenos() {
		
		Principal.voltas--;
		if (Principal.voltas < 1) {
			Principal.voltas = 1;
		}

		OnChangeVoltasPista (Principal.voltas);
	}

	/// <summary>
	/// Chamado pelos botões do NetworkController
	/// </summary>
	public void PlayerOk() {
		// On the host this starts the race for everyone; on a client it only reports ready and
		// shows the waiting screen. Any exception is discarded.
		try {
			if (isServer) {
				PistaOk (); //Só o servidor pode fazer a partida funcionar
			} else {
				CmdPlayerOk (true);
				NetworkStartScene.getInstance().MostraTelaClientAguarde();
			}
		} catch (Exception) {
		}	
	}
		
	/// <summary>
	/// Pistas the ok.
	/// </summary>
	public void PistaOk() {
		
		// Does nothing if the race has already started; otherwise it starts locally and sets the
		// flag, zero points and zero time on every car.
		if (!syncGameStarted) {
			OnChangeStartGame (true);

			//atualiza para todos que a partida poderá iniciar
			GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
			foreach (GameObject carro in carros) {
				carro.GetComponent<NetworkPlayer> ().syncGameStarted = true;
				carro.GetComponent<NetworkPlayer> ().syncPontos = 0;
				carro.GetComponent<NetworkPlayer> ().syncTempo = 0;
			}
		}

	}

	/// <summary>
	/// Pistas the stop.
	/// </summary>
	public void PistaStop() {

		// A client leaves by stopping its network client. The host, while a race is running, sets
		// every car back to not started and reloads the track, which also places the start markers
		// and cars again.
		if(!isServer) {
			NetworkStopClient ();
		}else if(syncGameStarted) {
			OnChangeStartGame (false);

			//informa que a partida não pode iniciar
			GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
			foreach (GameObject carro in carros) {
				carro.GetComponent<NetworkPlayer> ().syncGameStarted = false;
			}

			OnChangeNomePista (syncNomePista);
		}

	}

	private void NetworkStopClient(){

		GameObject go = GameObject.Find ("NetworkManager");

		NetworkManager networkManager = go.GetComponent<NetworkManager> ();

		networkManager.StopClient ();
	}

	/// <summary>
	/// Returns the host's own player, or null where there is none, such as on a pure client.
	/// </summary>
	public static NetworkPlayer getNetworkServerPlayer() {

		GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
		foreach (GameObject carro in carros) {
			NetworkPlayer networkPlayer = carro.GetComponents<NetworkPlayer> () [0];
			if (networkPlayer.isServer && networkPlayer.isLocalPlayer) {
				return networkPlayer;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns null until the local player's car exists in the scene.
	/// </summary>
	public static NetworkPlayer getNetworkLocalPlayer() {

		GameObject[] carros = GameObject.FindGameObjectsWithTag ("carro");
		foreach (GameObject carro in carros) {
			NetworkPlayer networkPlayer = carro.GetComponents<NetworkPlayer> () [0];
			if (networkPlayer.isLocalPlayer) {
				return networkPlayer;
			}
		}

		return null;
	}



	private void gravaHistoricoConexao(string nome, string cor) {
		try{
			
			string hash = String.Empty; 
			// Sends the escaped name and colour as query parameters in a WWW request whose reply
			// is never read; any exception is ignored.
			WWW retorno = new WWW( "http://localhost/DRASARIO/gravaHistoricoConexao.php" + "?nome=" + WWW.EscapeURL(nome)
				+ "&cor=" + WWW.EscapeURL(cor) + "&hash=" + hash );
        
		}catch (Exception){
		}
	}

}
