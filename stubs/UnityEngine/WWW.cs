// Stand-in for UnityEngine (Unity engine): WWW.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A real HTTP request on a background task (GET, or POST with data); the game reads the result
	// once isDone, e.g. after `yield return www`
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		string m_url;
		byte[] m_bytes = new byte[0];
		string m_error;
		CancellationTokenSource m_cancel = new CancellationTokenSource();
		Task m_task;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			m_url = url;
			m_task = Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Hashtable headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, m_url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
				{
					foreach (DictionaryEntry h in headers)
					{
						string name = h.Key.ToString(), value = h.Value.ToString();
						if (request.Content != null && name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(name);
							request.Content.Headers.TryAddWithoutValidation(name, value);
						}
						else request.Headers.TryAddWithoutValidation(name, value);
					}
				}
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		public string url
		{
			get { return m_url; }
		}

		// A request still running holds the frame that asks up to a frame's length of real time, so the
		// host's quick frames do not outrun the round trip
		public bool isDone
		{
			get { return m_task.Wait(33); }
		}

		// Null on success, else the HTTP status or the failure
		public string error
		{
			get { return isDone ? m_error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture
		{
			get { return Images.Texture(bytes); }
		}

		// Aborts a request still running
		public void Dispose()
		{
			m_cancel.Cancel();
		}
	}
}
