// Stand-in for ELAN (Android local notifications): ELANManager.
using System.Collections.Generic;

// No device shows them: the notifications scheduled are kept in Scheduled so they can be read back
public class ELANManager
{
	static int m_lastId;

	public static readonly List<ELANNotification> Scheduled = new List<ELANNotification>();

	public static int sendParametrizedNotification(ELANNotification notification)
	{
		notification.ID = ++m_lastId;
		Scheduled.Add(notification);
		return notification.ID;
	}

	public static void CancelAllNotifications()
	{
		Scheduled.Clear();
	}
}
