using UnityEngine;

namespace PrivoDex.TextMesh
{
	/// <summary>
	/// Draws debug lines through Debug.DrawLine in one colour, given as 0xAARRGGBB.
	/// </summary>
	internal class DebugLine
	{
		private Color32 m_color;

		public DebugLine(uint argbColor)
		{
			m_color = new Color32((byte)(argbColor >> 16), (byte)(argbColor >> 8), (byte)argbColor, (byte)(argbColor >> 24));
		}

		/// <summary>
		/// Draws the outline of a quad from its corners in the order DrawDebugMesh passes them:
		/// upper right, upper left, lower right, lower left.
		/// </summary>
		public void DrawBox(Vector3 upperRight, Vector3 upperLeft, Vector3 lowerRight, Vector3 lowerLeft)
		{
			Debug.DrawLine(upperLeft, upperRight, m_color);
			Debug.DrawLine(upperRight, lowerRight, m_color);
			Debug.DrawLine(lowerRight, lowerLeft, m_color);
			Debug.DrawLine(lowerLeft, upperLeft, m_color);
		}
	}
}
