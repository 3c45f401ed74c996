/*
 * Starts the Simon puzzle once, when the player presses F while looking at this object from within
 * maxDistance, and fires OnInteraction just before the start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Jam2026.Core.Interactivity.PuzzleSystem.Simon
{
    public class SimonPuzzleStarter : MonoBehaviour
    {
        [Header("References")]
        public SimonPuzzleController puzzleController;
        public Camera mainCamera;

        [Header("Settings")]
        public float maxDistance = 2f;
        public LayerMask interactableLayer;
        
        public UnityEvent OnInteraction;
        
        private bool hasStarted = false;
        private Keyboard keyboard;

        void Start()
        {
            if (mainCamera == null) mainCamera = Camera.main;
            keyboard = Keyboard.current;
        }

        void Update()
        {
             if (keyboard != null && keyboard.fKey.wasPressedThisFrame)
             {
                 CheckInteraction();
             }
        }
        
        private void CheckInteraction()
        {
            if (hasStarted) return;

            Ray ray = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)); // Center of screen
            if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, interactableLayer))
            {
                // The ray's first hit on the layer must be this GameObject's own collider; a
                // child's collider does not count.
                if (hit.collider.gameObject == this.gameObject)
                {
                    Interact();
                }
            }
        }

        /// <summary>
        /// Public so other code can start the puzzle without the raycast. hasStarted is set only
        /// when a controller exists, so with none assigned later attempts can still succeed. Once
        /// it is set, this starter never fires again.
        /// </summary>
        public void Interact()
        {
            if (hasStarted) return;

            if (puzzleController != null)
            {
                hasStarted = true;
                OnInteraction?.Invoke();
                puzzleController.StartPuzzle();
            }
        }
    }
}
