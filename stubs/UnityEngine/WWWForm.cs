// Stand-in for UnityEngine (Unity engine): WWWForm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Url-encoded fields, or multipart form data once a file is added
	public class WWWForm
	{
		List<string> m_names = new List<string>();
		List<byte[]> m_values = new List<byte[]>();
		// Null for a plain field
		List<string> m_fileNames = new List<string>();
		string m_boundary = Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			m_names.Add(fieldName);
			m_values.Add(Encoding.UTF8.GetBytes(value));
			m_fileNames.Add(null);
		}

		/// <summary>
		/// A null fileName leaves the field plain here, and the form stays url-encoded if no other
		/// field has a file; Unity's WWWForm instead names the file after the field and always
		/// sends the form as multipart once binary data is added.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			m_names.Add(fieldName);
			m_values.Add(contents);
			m_fileNames.Add(fileName);
		}

		bool Multipart
		{
			get { return m_fileNames.Exists(f => f != null); }
		}

		// A new table each time; the caller may change it and hand it to new WWW
		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				for (int i = 0; i < m_names.Count; i++)
				{
					if (!Multipart)
					{
						Write(s, (i > 0 ? "&" : "") + Uri.EscapeDataString(m_names[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(m_values[i])));
						continue;
					}
					Write(s, "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + m_names[i] + "\"");
					if (m_fileNames[i] != null) Write(s, "; filename=\"" + m_fileNames[i] + "\"\r\nContent-Type: application/octet-stream");
					else Write(s, "\r\nContent-Type: text/plain; charset=\"utf-8\"");
					Write(s, "\r\n\r\n");
					s.Write(m_values[i], 0, m_values[i].Length);
					Write(s, "\r\n");
				}
				if (Multipart) Write(s, "--" + m_boundary + "--\r\n");
				return s.ToArray();
			}
		}

		static void Write(MemoryStream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
