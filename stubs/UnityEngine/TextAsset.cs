// Stand-in for UnityEngine (Unity engine): TextAsset.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		/// <summary>
		/// Internal here; Unity's public constructor takes text.
		/// </summary>
		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}
	}
}
