/*
 * Base for objects the player can use: subclasses define OnInteract, and the inspector sets the
 * prompt text.
 */
using UnityEngine;

namespace Jam2026.Core.Interactivity
{
    public abstract class Interactable : MonoBehaviour
    {
        [SerializeField] private string promptMessage = "Interact";

        public abstract void OnInteract();
        
        public string GetPrompt()
        {
            return promptMessage;
        }
    }
}
