/*
 * Plain record of one car's race points, running total and time, plus references to its objects.
 */
using System;
using UnityEngine;

public class Pontuacao {

	public int pontos;
	public int total;
	public TimeSpan tempo;
	public GameObject carro;
	public NetworkPlayer networkPlayer;
	public MoveCar moveCar;
}
