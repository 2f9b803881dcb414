/*
 * These xUnit tests drive the Exemplo harness as Main does. Inicia resets the scene, adds Ana's
 * local car (none on a dedicated server) and runs one frame. Roda then runs each command line
 * followed by a frame. The assertions read scene objects, SyncVar fields and Principal statics.
 * All of that state is static, so test parallelization is turned off. The last test listens for
 * the HTTP GET that a dedicated server sends when a player's name and colour are set.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static Exemplo;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Cada teste parte da cena nova do exemplo, com o carro local de Ana, e roda um quadro por linha
public class Testes {

	/// <summary>
	/// The static name and colour are set first, as Main does from its arguments. The result is
	/// null in "dedicado" mode.
	/// </summary>
	static NetworkPlayer Inicia (string modo, params string[] linhas) {
		Principal.nomePrincipal = "Ana";
		Principal.corPrincipal = new Color (1, 0, 0);
		MontaCena (modo);
		NetworkPlayer ana = modo == "dedicado" ? null : Entra (true);
		// This frame before any command matches Main's first pass with an empty line.
		Quadro ();
		Roda (linhas);
		return ana;
	}

	static void Roda (params string[] linhas) {
		foreach (string linha in linhas) {
			Executa (linha);
			Quadro ();
		}
	}

	/// <summary>
	/// This is true only if every named camera is enabled, and it is also true when no name is
	/// given.
	/// </summary>
	static bool Ligadas (params string[] cameras) {
		return cameras.All (c => Acha<Camera> (c).enabled);
	}

	[Fact]
	public void JogadorEntraComNomeECor () {
		// carros[0] is Ana; "entra" adds the remote car carros[1].
		NetworkPlayer ana = Inicia ("host", "entra");
		Transform nome = ana.transform.Find ("PlayerName");
		Assert.Equal ("Ana", nome.GetComponent<TextMesh> ().text);
		Assert.False (nome.GetComponent<MeshRenderer> ().enabled);
		Assert.True (carros [1].transform.Find ("PlayerName").GetComponent<MeshRenderer> ().enabled);
		Assert.Equal (new Color (1, 0, 0), ana.transform.Find ("f1carroCap").Find ("Carro").GetComponent<MeshRenderer> ().material.color);
		Assert.Same (ana.transform, Acha<CameraSmoothFollow> ("MainCamera").target);
		Assert.Same (ana.transform, Acha<CameraSmoothFollow> ("CameraMapa").target);
		Assert.True (Ligadas ("CameraNetwork"));
	}

	[Fact]
	public void EscolhePistaDandoVoltaNosDoisSentidos () {
		NetworkPlayer ana = Inicia ("host");
		Assert.Equal ("Oval", Acha<TextMesh> ("nome_pista").text);
		// Piece counts come from pistas.txt. carregaPista places each piece at (col, 0, -row), so
		// (8, 0, -3) is column 8 of the fourth track row.
		Assert.Equal (48, GameObject.FindGameObjectsWithTag ("peca-pista").Length);
		Assert.Equal (new Vector3 (0, 0, -3), ana.transform.position);
		Assert.Equal (new Vector3 (8, 0, -3), GameObject.Find ("startPos (9)").transform.localPosition);
		// Going back from the first track wraps to the last one, Cotovelo. Two steps forward then
		// wrap to the first track and reach the second, Anel.
		Roda ("1 PistaAnterior");
		Assert.Equal ("Cotovelo", Acha<TextMesh> ("nome_pista").text);
		Assert.Equal (52, GameObject.FindGameObjectsWithTag ("peca-pista").Length);
		Assert.Equal (270, ana.transform.eulerAngles.y);
		Roda ("1 PistaProxima", "1 PistaProxima");
		Assert.Equal ("Anel", ana.syncNomePista);
		// MontaCena cleared the earlier pieces, so these 56 come only from the hook that loads
		// Anel after the field is set.
		Inicia ("cliente", "1 syncNomePista Anel");
		Assert.Equal (56, GameObject.FindGameObjectsWithTag ("peca-pista").Length);
	}

	[Fact]
	public void VoltasFicamEntreUmEOito () {
		// Awake sets 3 laps. Six increments would give 9 but stop at 8, and eight decrements would
		// give 0 but stop at 1.
		Inicia ("host", Enumerable.Repeat ("1 PistaVoltasMais", 6).ToArray ());
		Assert.Equal ("8", Acha<TextMesh> ("voltas").text);
		Roda (Enumerable.Repeat ("1 PistaVoltasMenos", 8).ToArray ());
		Assert.Equal ("1", Acha<TextMesh> ("voltas").text);
	}

	[Fact]
	public void ChatChegaAoNetworkChat () {
		// The string parameter takes the whole rest, "Bia: oi", spaces included.
		Inicia ("host", "entra", "2 CmdSendChat Bia: oi");
		Assert.Equal ("Bia: oi\n", Acha<Text> ("NetworkChat").text);
	}

	[Fact]
	public void DedicadoTrocaPistaPeloChatSoComNomeConhecido () {
		// An unknown quoted name and an unquoted known name both leave the track unset. Only the
		// quoted known name in the next line changes it.
		Inicia ("dedicado", "entra", "entra", "1 CmdSendChat Bia: pista: \"Nada\"", "1 CmdSendChat Bia: pista: Cotovelo");
		Assert.All (carros, c => Assert.Equal ("", c.syncNomePista));
		Roda ("1 CmdSendChat Bia: pista: \"Cotovelo\"");
		Assert.All (carros, c => Assert.Equal ("Cotovelo", c.syncNomePista));
	}

	[Fact]
	public void HostIniciaEParaACorrida () {
		Inicia ("host", "entra");
		// Setting 2 laps makes the reset to 0 at the start visible.
		carros [1].GetComponent<ContaVoltas> ().voltas = 2;
		Roda ("1 PlayerOk");
		Assert.True (Principal.Valendo && Ligadas ("MainCamera", "CameraMapa") && !Ligadas ("CameraNetwork"));
		Assert.True (carros [1].syncGameStarted);
		Assert.Equal (0, carros [1].GetComponent<ContaVoltas> ().voltas);
		Roda ("1 PistaStop");
		Assert.True (!Principal.Valendo && Ligadas ("CameraNetwork") && !Ligadas ("MainCamera") && !Ligadas ("CameraMapa"));
		Assert.False (carros [1].syncGameStarted);
	}

	[Fact]
	public void ClienteAguardaCorreESai () {
		NetworkPlayer ana = Inicia ("cliente", "1 PlayerOk");
		Assert.True (ana.syncPlayerOk && GameObject.Find ("aguarde").activeSelf && !GameObject.Find ("ok").activeSelf);
		Roda ("1 syncGameStarted true");
		Assert.True (Principal.Valendo && Ligadas ("MainCamera"));
		Roda ("1 PistaStop", "1 syncGameStarted false");
		Assert.False (Acha<NetworkManager> ("NetworkManager").isNetworkActive);
		Assert.True (!Principal.Valendo && GameObject.Find ("ok").activeSelf && !ana.syncPlayerOk);
	}

	[Fact]
	public void PontosPelaChegadaSomamEntreCorridas () {
		// Car 3 finishes first and gets pontosPorPosicao[1] = 9; car 2 is second with 8. In the
		// next race car 2 wins with 9, for a total of 8 + 9 = 17. The time 80000 equals 80
		// seconds, so it is in milliseconds. The list holds one entry because Iniciar clears it.
		Inicia ("host", "entra", "entra", "1 PlayerOk", "3 CmdTerminou 90000 3", "2 CmdTerminou 95000 3");
		Assert.Equal (9, carros [2].syncTotal);
		Assert.Equal (8, carros [1].syncPontos);
		Roda ("1 PistaStop", "1 PlayerOk", "2 CmdTerminou 80000 3");
		Assert.Equal (9, carros [1].syncPontos);
		Assert.Equal (17, carros [1].syncTotal);
		Assert.Equal (80000, carros [1].syncTempo);
		Assert.Equal (TimeSpan.FromSeconds (80), Principal.listPontuacao.Single ().tempo);
	}

	[Fact]
	public void MoveERodaCarroRemoto () {
		// Valor builds the Vector3 from three words and the Quaternion from four.
		Inicia ("host", "entra", "2 OnMoveTo 1 2 3", "2 OnRotateTo 0 1 0 0");
		Assert.Equal (new Vector3 (1, 2, 3), carros [1].transform.position);
		Assert.Equal (new Quaternion (0, 1, 0, 0), carros [1].transform.rotation);
	}

	[Fact]
	public void AchaOsJogadores () {
		NetworkPlayer ana = Inicia ("host", "entra");
		Assert.Same (ana, NetworkPlayer.getNetworkServerPlayer ());
		// As a client no car is a server, so there is no server player.
		ana = Inicia ("cliente", "entra");
		Assert.Null (NetworkPlayer.getNetworkServerPlayer ());
		Assert.Same (ana, NetworkPlayer.getNetworkLocalPlayer ());
	}

	[Fact]
	public async Task DedicadoGravaHistoricoDeConexao () {
		using HttpListener servidor = new HttpListener ();
		servidor.Prefixes.Add ("http://localhost:80/DRASARIO/");
		servidor.Start ();
		// The wait starts before the server is built, so the request cannot be missed. WaitAsync
		// gives up after 10 seconds.
		Task<HttpListenerContext> pedido = servidor.GetContextAsync ();
		Inicia ("dedicado", "entra", "1 CmdSetPlayerName Ana", "1 CmdSetPlayerColor 00FF00");
		HttpListenerContext contexto = await pedido.WaitAsync (TimeSpan.FromSeconds (10));
		Assert.Equal ("Ana", contexto.Request.QueryString ["nome"]);
		Assert.Equal ("00FF00", contexto.Request.QueryString ["cor"]);
		// Closing the response lets the stub's background GET finish.
		contexto.Response.Close ();
	}
}
