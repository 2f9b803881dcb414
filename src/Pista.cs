using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class Pista {

	public static int rows;
	public static int cols;

	/// <summary>
	/// Posições de largada, de 1 a 9
	/// </summary>
	public static Vector3[] Posicao = new Vector3[10];

	/// <summary>
	/// Direção da largada, em graus
	/// </summary>
	public static float iniDir;

	/// <summary>
	/// Lê pistas.txt: cada pista começa por "nome;direção" e segue com suas linhas,
	/// um caractere por peça ('.' pista, '1' a '9' posição de largada, espaço nada)
	/// </summary>
	private static string[][] lePistas () {
		string texto = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "pistas.txt")).Replace ("\r", "");
		return texto.Split ("\n\n").Select (p => p.Trim ('\n').Split ('\n')).ToArray ();
	}

	public static string[] getNomesPistas () {
		return lePistas ().Select (p => p [0].Split (';') [0]).ToArray ();
	}

	public static void carregaPista (GameObject pai, string nome) {
		string[] linhas = lePistas ().First (p => p [0].Split (';') [0] == nome);
		iniDir = float.Parse (linhas [0].Split (';') [1]);
		rows = linhas.Length - 1;
		cols = linhas.Skip (1).Max (l => l.Length);
		Posicao = new Vector3[10];

		for (int row = 0; row < rows; row++) {
			string linha = linhas [row + 1];
			for (int col = 0; col < linha.Length; col++) {
				if (linha [col] != ' ') {
					GameObject peca = new GameObject ("peca");
					peca.tag = "peca-pista";
					peca.transform.SetParent (pai.transform);
					peca.transform.localPosition = new Vector3 (col, 0, -row);
					if (char.IsDigit (linha [col])) {
						Posicao [linha [col] - '0'] = peca.transform.localPosition;
					}
				}
			}
		}
	}
}
