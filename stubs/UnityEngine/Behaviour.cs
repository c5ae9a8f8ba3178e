// Stand-in for UnityEngine (Unity engine): Behaviour.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_enabled = true;

		// A script gets OnEnable / OnDisable, and Update only while enabled
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}
}
