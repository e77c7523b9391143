/*
 * Turns a material rating and target SP into a reinforcement success chance from 0 to 1.
 */
using System;
using UnityEngine;

public class Formulas
{
	public static float CrewReinforcementSuccessRate( short materialRating, short targetSP, short materialSP )
	{
		// Example: rating 3 gives certain success below 200 SP and none from 350 SP.
		if(targetSP < (materialRating-1)*100)
			return 1.0f;
		else if(targetSP >= materialRating * 100 + 50)
			return 0.0f;
		else
		{
			// The sine starts at 90 degrees, so the chance is 1 at the lower bound and falls to
			// about 0 near the upper bound.
			float toReturn = ((Mathf.Sin((((float)Math.Pow(((float)targetSP)-(((float)materialRating-1))*100,2.05f))/160.589f+90.0f)* Mathf.PI/180.0f))*50.0f + 50.0f)/100;
			return toReturn;
		}
	}
}
