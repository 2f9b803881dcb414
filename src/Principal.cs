using System.Collections.Generic;
using UnityEngine;

public class Principal : MonoBehaviour {

	public static string nomePrincipal;
	public static Color corPrincipal;

	public static string[] nomesPistas;
	public static int nPista;
	public static int voltas;

	/// <summary>
	/// A corrida está valendo
	/// </summary>
	public static bool Valendo;

	public static List<Pontuacao> listPontuacao;

	/// <summary>
	/// Pontos pela posição de chegada, do 1º ao 9º; o índice 0 não é usado
	/// </summary>
	public static int[] pontosPorPosicao = { 0, 9, 8, 7, 6, 5, 4, 3, 2, 1 };

	private static Principal instance;

	void Awake () {
		instance = this;
		nomesPistas = Pista.getNomesPistas ();
		nPista = 0;
		voltas = 3;
		Valendo = false;
		listPontuacao = new List<Pontuacao> ();
	}

	public static Principal getInstance () {
		return instance;
	}

	public void Iniciar () {
		Valendo = true;
		listPontuacao.Clear ();
	}
}
