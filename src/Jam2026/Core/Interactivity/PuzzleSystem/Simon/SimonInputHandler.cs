/*
 * Lets the player aim at Simon towers with the centre of the screen and press E to answer. Each
 * frame it raycasts forward and keeps at most one tower outlined. On E it passes that tower's ID
 * to the controller.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Jam2026.Core.Interactivity.PuzzleSystem.Simon
{
    public class SimonInputHandler : MonoBehaviour
    {
        [Header("References")]
        public SimonPuzzleController controller;
        public Camera mainCamera;
        
        [Header("Settings")]
        public float maxDistance = 10f;
        public LayerMask interactableLayer;
        
        private Keyboard keyboard;
        private SimonTower currentHighlightedTower;

        void Start()
        {
            // Missing references are filled from Camera.main and from a controller on the same
            // GameObject.
            if (mainCamera == null) mainCamera = Camera.main;
            if (controller == null) controller = GetComponent<SimonPuzzleController>();
            
            // The keyboard is cached once, so if none is connected at Start, E is never read.
            keyboard = Keyboard.current;
        }

        void Update()
        {
            // Highlighting runs first, so an E press in this frame acts on the tower currently
            // under the crosshair.
            UpdateHighlight();

            if (keyboard != null && keyboard.eKey.wasPressedThisFrame)
            {
                HandleInput();
            }
        }

        private void UpdateHighlight()
        {
            Ray ray = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)); // Center of screen
            SimonTower newTower = null;

            if (Physics.Raycast(ray, out RaycastHit hit, maxDistance, interactableLayer))
            {
                // The hit collider must be on interactableLayer and carry SimonTower on its own
                // GameObject; a hit on anything else clears the highlight.
                var t = hit.collider.GetComponent<SimonTower>();
                if (t != null)
                {
                    newTower = t;
                }
            }

            if (newTower != currentHighlightedTower)
            {
                if (currentHighlightedTower != null) currentHighlightedTower.SetOutlineActive(false);
                currentHighlightedTower = newTower;
                if (currentHighlightedTower != null) currentHighlightedTower.SetOutlineActive(true);
            }
        }

        private void HandleInput()
        {
            // Presses outside AwaitingInput, including those during sequence playback, are
            // dropped.
            if (controller == null || controller.CurrentState != SimonPuzzleController.State.AwaitingInput) return;

            if (currentHighlightedTower != null)
            {
                currentHighlightedTower.PlayerInteract();
                controller.SubmitInput(currentHighlightedTower.towerID);
            }
        }
    }
}
