/*
 * Maps 2D vectors through the 2x2 matrix (A B / C D): x = A·vx + B·vy and y = C·vx + D·vy.
 * GetPosition3D reuses the mapped y as z. For example, with A=1, B=-1, C=0.5 and D=0.5, the point
 * (1,1) maps to (0,1) in 2D and to (0,1,1) in 3D.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class GGIsometric
	{
		public readonly float		A;
		public readonly float		B;
		public readonly float		C;
		public readonly float		D;

		static float AD_minus_BC;

		public GGIsometric( float a, float b, float c, float d )
		{
			A = a;
			B = b;
			C = c;
			D = d;

			AD_minus_BC = A * D - B * C;
		}

		public Vector2 GetPosition2D( Vector2 vector )
		{
			var x = A * vector.x + B * vector.y;
			var y = C * vector.x + D * vector.y;
			return new Vector2( x, y );
		}

		public Vector3 GetPosition3D( Vector2 vector )
		{
			var pos2d = GetPosition2D( vector );
			return new Vector3( pos2d.x, pos2d.y, pos2d.y );
		}
		
		public override string ToString()
		{
			return string.Format( "(A: {0}, B: {1}, C: {2}, D: {3})", A, B, C, D );
		}
	}
}
