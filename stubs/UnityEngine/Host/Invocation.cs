// Stand-in for UnityEngine (Unity engine): a pending MonoBehaviour.Invoke (not a Unity API).
namespace UnityEngine
{
	internal class Invocation
	{
		internal MonoBehaviour m_owner;
		internal string m_methodName;
		internal float m_time;
		internal float m_repeatRate;

		internal Invocation(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			m_owner = owner;
			m_methodName = methodName;
			m_time = time;
			m_repeatRate = repeatRate;
		}
	}
}
