// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Unity): KiiInitializeBehaviour, the scene component that initializes Kii.
using UnityEngine;
using KiiCorp.Cloud.Storage;

namespace KiiCorp.Cloud.Unity
{
    public class KiiInitializeBehaviour : MonoBehaviour
    {
        public string AppID;
        public string AppKey;
        public Kii.Site Site;

        void Awake()
        {
            Kii.Initialize(AppID, AppKey, Site);
        }
    }
}
