// Stand-in for UnityEngine (Unity engine): LineRenderer.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		/// <summary>
		/// Positions are only stored here; nothing draws the line.
		/// </summary>
		Vector3[] m_positions = new Vector3[2];

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref m_positions, count < 0 ? 0 : count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_positions[index] = position;
		}
	}
}
