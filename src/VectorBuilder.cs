/*
 * Converts Unity vectors to and from float arrays or comma-separated strings. The To methods round
 * each component with Util.MathfRoundToFloat, and the Build methods read the values back,
 * returning a zero vector on short input.
 */
using System;
using UnityEngine;

public class VectorBuilder
{
	public static Vector2 BuildV2(float[] fs)
	{
		// Elements past the second are ignored.
		if( fs.Length >= 2)
			return new Vector2 ( fs[0], fs[1] );
		return new Vector2 ( 0, 0 );
	}

	public static Vector2 BuildV2(string st)
	{
		if( st != null && st.Length > 0 )
		{
			// Splits on the comma character. A part that fails to parse becomes 0, so "1.5,abc"
			// gives (1.5, 0).
			var ss = st.Split ( ","[0] );
			if (ss.Length >= 2)
			{
				float x; float.TryParse ( ss[0], out x );
				float y; float.TryParse ( ss[1], out y );
				return new Vector2 ( x , y);
			}
		}
		return new Vector2 ( 0, 0 );
	}

	public static Vector3 BuildV3(float[] fs)
	{
		if( fs.Length >= 3)
			return new Vector3 ( fs[0], fs[1], fs[2] );
		// The two-argument constructor sets z to 0, so this is the zero vector.
		return new Vector3 ( 0, 0 );
	}

	public static Vector3 BuildV3(string st)
	{
		if( st != null && st.Length > 0 )
		{
			var ss = st.Split ( ","[0] );
			if (ss.Length >= 3)
			{
				float x; float.TryParse ( ss[0], out x );
				float y; float.TryParse ( ss[1], out y );
				float z; float.TryParse ( ss[2], out z );
				return new Vector3 ( x , y, z);
			}
		}
		return new Vector3 ( 0, 0 );
	}

	public static float[] ToFloat(Vector2 v)
	{
		return new float[] { Util.MathfRoundToFloat ( v.x ), Util.MathfRoundToFloat ( v.y ) };
	}

	public static float[] ToFloat(Vector3 v)
	{
		return new float[] { Util.MathfRoundToFloat ( v.x ), Util.MathfRoundToFloat ( v.y ), Util.MathfRoundToFloat ( v.z ) };
	}

	public static string ToString(Vector2 v)
	{
		var st = new string[] { Util.MathfRoundToFloat ( v.x ).ToString (), Util.MathfRoundToFloat ( v.y ).ToString () };
		// Joins the rounded components with commas, the form that BuildV2 and BuildV3 split on.
		return string.Join ( ",", st );
	}

	public static string ToString(Vector3 v)
	{
		var st = new string[] { Util.MathfRoundToFloat ( v.x ).ToString (), Util.MathfRoundToFloat ( v.y ).ToString (), Util.MathfRoundToFloat ( v.z ).ToString () };
		return string.Join ( ",", st );
	}
}
