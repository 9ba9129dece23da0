/*
 * Holds one group of semaphore indices switched together.
 */
using System.Collections.Generic;


[System.Serializable]
public class Combination{
	public List<int> combination;
}
