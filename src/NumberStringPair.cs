/*
 * Serializable name-and-number pair that defaults to an empty name and zero.
 */
using System;


[Serializable]
public class NumberStringPair
{
	public string name;
	public int number;
	
	public NumberStringPair()
	{
		name = string.Empty;
		number = 0;
	}
}
