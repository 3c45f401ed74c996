using UnityEngine;

namespace Jam2026.Core.Management
{
    public class CoreBootstrapper : MonoBehaviour
    {
        private void Awake()
        {
            // Ensure singletons persist across scenes if this object has them
            DontDestroyOnLoad(gameObject);
            Debug.Log("Core Services Initialized.");
        }
    }
}
