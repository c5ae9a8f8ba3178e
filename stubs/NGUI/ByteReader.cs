// Stand-in for NGUI (Tasharen UI kit): ByteReader.
using System;
using System.Collections.Generic;
using System.Text;

public class ByteReader
{
	byte[] m_buffer;
	int m_offset = 0;

	public ByteReader (byte[] bytes) { m_buffer = bytes; }

	public bool canRead { get { return (m_buffer != null && m_offset < m_buffer.Length); } }

	public string ReadLine ()
	{
		int max = m_buffer.Length;
		if (m_offset == 0 && max >= 3 && m_buffer[0] == 0xEF && m_buffer[1] == 0xBB && m_buffer[2] == 0xBF) m_offset = 3;

		// Skip empty lines
		while (m_offset < max && (m_buffer[m_offset] == '\n' || m_buffer[m_offset] == '\r')) ++m_offset;
		if (m_offset >= max) return null;

		int end = m_offset;
		while (end < max && m_buffer[end] != '\n' && m_buffer[end] != '\r') ++end;
		string line = Encoding.UTF8.GetString(m_buffer, m_offset, end - m_offset);
		m_offset = end;
		return line;
	}

	public Dictionary<string, string> ReadDictionary ()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };

		while (canRead)
		{
			string line = ReadLine();
			if (line == null) break;
			if (line.StartsWith("//")) continue;

			string[] split = line.Split(separator, 2, StringSplitOptions.RemoveEmptyEntries);

			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim().Replace("\\n", "\n");
				dict[key] = val;
			}
		}
		return dict;
	}
}
