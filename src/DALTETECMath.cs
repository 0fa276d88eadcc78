using UnityEngine;

namespace DALTETEC.Math
{
	public static class DALTETECMath
	{
		public const float Epsilon = 1e-6f;

		/// <summary>
		/// Fractional part, always in 0..1: Frac(1.25) is 0.25, Frac(-0.25) is 0.75.
		/// </summary>
		public static float Frac(float x)
		{
			return x - (float)global::System.Math.Floor(x);
		}
	}

	public struct DALTETECVector3
	{
		public float x;
		public float y;
		public float z;

		public DALTETECVector3(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		/// <summary>
		/// Makes the vector unit length and returns the length it had. A vector shorter than
		/// Epsilon is left as it is.
		/// </summary>
		public float Normalize()
		{
			float length = (float)global::System.Math.Sqrt(x * x + y * y + z * z);
			if(length >= DALTETECMath.Epsilon)
			{
				x /= length;
				y /= length;
				z /= length;
			}
			return length;
		}

		public static explicit operator DALTETECVector3(Vector3 v)
		{
			return new DALTETECVector3(v.x, v.y, v.z);
		}

		public static explicit operator Vector3(DALTETECVector3 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}
	}
}
