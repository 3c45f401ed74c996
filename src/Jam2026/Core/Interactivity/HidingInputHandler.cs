/*
 * Turns the interact key into hiding actions. When the FirstPersonController is already hidden,
 * the key makes the player leave hiding. Otherwise a ray from the player camera looks for a
 * HidingSpot, which reacts and then takes the player in, and falls back to a plain Interactable
 * for any other hit.
 */
using UnityEngine;
using Jam2026.Core.Player;

namespace Jam2026.Core.Interactivity
{
    public class HidingInputHandler : MonoBehaviour
    {
        [Header("Interaction Settings")]
        public float interactionDistance = 2.5f;
        public KeyCode interactKey = KeyCode.E;
        /// <summary>
        /// Only colliders on these layers are tested, so an object in range without one of these
        /// layers is never found.
        /// </summary>
        public LayerMask hidingLayer;

        [Header("References")]
        [SerializeField] private FirstPersonController _playerController;
        [SerializeField] private Camera _playerCamera;

        private void Awake()
        {
            // Inspector references win, and these lookups only fill gaps; the camera may come from
            // any child.
            if (_playerController == null) _playerController = GetComponent<FirstPersonController>();
            if (_playerCamera == null) _playerCamera = GetComponentInChildren<Camera>();
        }

        private void Update()
        {
            if (_playerController == null) return;

            if (UnityEngine.Input.GetKeyDown(interactKey))
            {
                // A press while hidden always leaves hiding and casts no ray.
                if (_playerController.IsHiding)
                {
                    _playerController.ExitHiding();
                }
                else
                {
                    TryInteract();
                }
            }
        }

        private void TryInteract()
        {
            if (_playerCamera == null) return;

            Ray ray = new Ray(_playerCamera.transform.position, _playerCamera.transform.forward);
            if (Physics.Raycast(ray, out RaycastHit hit, interactionDistance, hidingLayer))
            {
                // First check if it's a specialized HidingSpot
                HidingSpot spot = hit.collider.GetComponent<HidingSpot>();
                if (spot != null)
                {
                    // OnInteract runs before EnterHiding, so the spot reacts before the player is
                    // moved into it.
                    spot.OnInteract();
                    _playerController.EnterHiding(spot);
                }
                else
                {
                    // Otherwise try a generic Interactable
                    Interactable interactable = hit.collider.GetComponent<Interactable>();
                    if (interactable != null)
                    {
                        interactable.OnInteract();
                    }
                }
            }
        }
    }
}
