/*
 * Marks a place the player can hide and gives the world position and rotation to move them to.
 * These come from an anchor child or, without one, from the spot itself. Interaction only logs
 * here. In the editor, the selected spot draws a wire box of the crouched player's size at that
 * target.
 */
using UnityEngine;

namespace Jam2026.Core.Interactivity {
    public class HidingSpot : Interactable
    {
        [Header("Hiding Settings")]
        [Tooltip("The height the CharacterController should shrink to (The 'Scale' of the player).")]
        public float crouchHeight = 0.6f; 

        [Tooltip("The Reference Transform where the player will teleport to. Create an empty child object inside the locker and assign it here.")]
        [SerializeField] private Transform _hideAnchor;

        [Header("Gizmos")]
        [SerializeField] private Color _gizmoColor = new Color(0f, 1f, 0f, 0.5f);
        /// <summary>
        /// Half the width and depth of the gizmo box; 0.3 gives a 0.6 by 0.6 footprint.
        /// </summary>
        [SerializeField] private float _playerRadius = 0.3f; // Approximate player radius

        /// <summary>
        /// Runs in the editor when the component loads or a value changes. transform.Find with a
        /// plain name searches only direct children for one called HidePos, and an anchor that is
        /// already assigned is never replaced.
        /// </summary>
        private void OnValidate()
        {
            // Try to find the anchor automatically if not assigned
            if (_hideAnchor == null)
            {
                var child = transform.Find("HidePos");
                if (child != null)
                {
                    _hideAnchor = child;
                }
            }
        }

        public override void OnInteract()
        {
            Debug.Log($"Interacting with hiding spot: {gameObject.name}");
        }

        /// <summary>
        /// Both getters fall back to the spot's own transform when no anchor is set, so callers
        /// always get a usable pose.
        /// </summary>
        public Vector3 GetHidePosition()
        {
            if (_hideAnchor != null)
            {
                return _hideAnchor.position;
            }
            return transform.position;
        }
        
        public Quaternion GetHideRotation()
        {
            if (_hideAnchor != null)
            {
                return _hideAnchor.rotation;
            }
            return transform.rotation;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = _gizmoColor;
            
            Vector3 drawPos = transform.position;
            Quaternion drawRot = transform.rotation;

            if (_hideAnchor != null)
            {
                drawPos = _hideAnchor.position;
                drawRot = _hideAnchor.rotation;
            }
            
            // Draw the target position marker
            Gizmos.DrawWireSphere(drawPos, 0.1f);

            // Draw the "Crouched Player" shape at the drawPos
            // Pivot is at bottom, so center is at +height/2
            Vector3 center = drawPos + (Vector3.up * (crouchHeight / 2f));
            
            // Save current matrix
            var oldMatrix = Gizmos.matrix;
            
            // Create matrix for local rotation
            Gizmos.matrix = Matrix4x4.TRS(center, drawRot, Vector3.one);
            
            // Draw local box assuming rotation is applied
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(_playerRadius * 2, crouchHeight, _playerRadius * 2));
            
            // Forward indicator
            Gizmos.color = Color.red;
            Gizmos.DrawLine(Vector3.zero, Vector3.forward * 0.5f);

            // Restore matrix
            Gizmos.matrix = oldMatrix;
        }
    }
}
