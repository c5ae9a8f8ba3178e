// Stand-in for ELAN (Android local notifications): ELANNotification.
public class ELANNotification
{
	public int ID;
	public string title;
	public string message;
	// seconds from now
	public long delay;
	public bool useSound;
	public bool useVibration;
}
