/*
 * Coin flip: Range(0, 2) yields 0 or 1, and 0 means true.
 */
using UnityEngine;

public class MyRandom
{
	public static bool GetBool ()
	{
		int iNum = UnityEngine.Random.Range( 0 , 2 );
		return ( iNum % 2 ) == 0;
	}
}
