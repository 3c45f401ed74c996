/*
 * Casts a ray from the camera every frame to show whether an Interactable is within reach. On a
 * hit it tints the crosshair and shows a prompt with the object's text; otherwise it restores the
 * normal look. The last object found is kept for GetCurrentInteractable and becomes null as soon
 * as nothing qualifies.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Jam2026.Core.Interactivity;

namespace Jam2026.Core.Player
{
    public class InteractionPointer : MonoBehaviour
    {
        [Header("Crosshair Settings")]
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color interactableColor = Color.green;
        /// <summary>
        /// Reach of this pointer's ray, kept apart from any distance used to actually interact.
        /// </summary>
        [SerializeField] private float interactionDistance = 2f;

        [Header("UI References")]
        [SerializeField] private Image _crosshairImage;
        [SerializeField] private TMP_Text _interactionText;
        [SerializeField] private LayerMask interactionLayer;

        private UnityEngine.Camera playerCamera;
        private Interactable currentInteractable;

        private void Start()
        {
            // Attempt to find main camera or camera child
            playerCamera = UnityEngine.Camera.main;
            // Camera.main is tried first, then a child camera; if neither is found, the pointer
            // stays idle.
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<UnityEngine.Camera>();
            }

            // Start shows the resting crosshair and hides the prompt before any ray is cast.
            if (_crosshairImage != null)
            {
                _crosshairImage.color = normalColor;
            }

            if (_interactionText != null)
            {
                _interactionText.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            CheckForInteractable();
        }

        private void CheckForInteractable()
        {
            if (playerCamera == null) return;

            Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, interactionDistance, interactionLayer))
            {
                // Debug visuals
                Debug.DrawRay(ray.origin, ray.direction * interactionDistance, Color.green, Time.deltaTime);
                // Debug rays are drawn in the Scene view only and last one frame; the short cyan
                // line marks the normal of the hit surface.
                Debug.DrawRay(hit.point, hit.normal * 0.5f, Color.cyan, Time.deltaTime);

                Interactable interactable = hit.collider.GetComponent<Interactable>();
                // A hit on the layer without an Interactable falls through to the reset below, the
                // same as a miss.
                if (interactable != null)
                {
                    currentInteractable = interactable;
                    
                    if (_crosshairImage != null) _crosshairImage.color = interactableColor;
                    if (_interactionText != null)
                    {
                        _interactionText.gameObject.SetActive(true);
                        // The E in the prompt is fixed text and is not read from any key setting.
                        _interactionText.text = $"[E] {interactable.GetPrompt()}";
                    }
                    return;
                }
            }
            else
            {
                Debug.DrawRay(ray.origin, ray.direction * interactionDistance, Color.yellow, Time.deltaTime);
            }

            // If we reach here, no interactable was found
            currentInteractable = null;
            if (_crosshairImage != null) _crosshairImage.color = normalColor;
            if (_interactionText != null) _interactionText.gameObject.SetActive(false);
        }

        public Interactable GetCurrentInteractable() => currentInteractable;
    }
}
