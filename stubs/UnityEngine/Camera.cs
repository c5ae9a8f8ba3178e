// Stand-in for UnityEngine (Unity engine): Camera.
using System.Collections.Generic;

namespace UnityEngine
{
	// Maps screen, viewport and world orthographically: the view is 2 * orthographicSize high and
	// aspect times that wide, centred on the camera and facing its forward (z) axis
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		// The first enabled camera tagged MainCamera, else the first enabled one
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all)
				{
					if (c.gameObject.tag == "MainCamera") return c;
				}
				return all.Length > 0 ? all[0] : null;
			}
		}

		// Enabled cameras on active objects
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled) list.Add(c);
				}
				return list.ToArray();
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = 2f * orthographicSize;
			return new Vector3(p.x / (h * aspect) + 0.5f, p.y / h + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = 2f * orthographicSize;
			Vector3 p = new Vector3((position.x - 0.5f) * h * aspect, (position.y - 0.5f) * h, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		// From the camera plane along the camera's forward axis
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
		}
	}
}
