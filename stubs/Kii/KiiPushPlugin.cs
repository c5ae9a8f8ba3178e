// Stand-in for Kii Cloud SDK push plugin: KiiPushPlugin (no push messages arrive on this machine).
using UnityEngine;

public class KiiPushPlugin : MonoBehaviour
{
    public delegate void KiiPushMessageReceivedCallback(string message);
}
