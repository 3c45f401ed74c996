/*
 * A popup service registered in ServiceLocator; ShowPopup only writes the message to the Unity
 * console.
 */
using Jam2026.Core.ServiceLocation;
using UnityEngine;

namespace Jam2026.Core.UI
{
    public class PopupService : MonoBehaviour, IGameService
    {
        private void Awake()
        {
            ServiceLocator.Register<PopupService>(this);
        }

        private void OnDestroy()
        {
            ServiceLocator.Unregister<PopupService>(this);
        }

        public void ShowPopup(string message)
        {
            Debug.Log($"POPUP: {message}");
        }
    }
}
