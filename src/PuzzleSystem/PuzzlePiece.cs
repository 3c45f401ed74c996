/*
 * A grabbable puzzle piece identified by pieceID. Its rigidbody switches between carried,
 * free-falling and fixed-in-slot states, and an outline material added to its renderer serves as
 * the highlight. Awake caches the rigidbody, renderer and scale. Start caches the color and loads
 * the outline material from Resources when none is assigned. The input handler calls OnGrab,
 * OnRelease and SetOutlineActive, while slots call SetSnapped, which either parents and freezes
 * the piece or unparents it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleSystem
{
    [RequireComponent(typeof(Rigidbody))]
    public class PuzzlePiece : MonoBehaviour
    {
        [Header("Settings")]
        [Tooltip("Unique ID to identify this piece for the puzzle order.")]
        public string pieceID;

        [Header("Components")]
        public Renderer meshRenderer;
        
        [Tooltip("Asigna aquí el material de outline si no está en Resources")]
        public Material outlineMaterial;
        
        [Header("Outline Feedback")]
        [Tooltip("Path relativo a Resources folder para el material outline")]
        public string outlineMaterialPath = "Materials/PuzzleOutline";

        private Rigidbody rb;
        private bool isSnapped = false;
        private bool isGrabbed = false;
        private bool isOutlineActive = false;
        private UnityEngine.Vector3 originalScale;
        private UnityEngine.Color originalColor;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            if (meshRenderer == null)
            {
                meshRenderer = GetComponent<Renderer>();
            }
            // Kept so that SetSnapped can reset localScale after parenting the piece under a slot.
            originalScale = transform.localScale;
        }

        private void Start()
        {
            
            if (meshRenderer != null)
            {
                // Reading .material gives this renderer its own material instance.
                originalColor = meshRenderer.material.color;
            }

            // Intenta cargar el material outline si no está asignado
            if (outlineMaterial == null)
            {
                // Resources.Load returns null when nothing is at the path. Outline calls then log
                // an error and return without changing the materials.
                outlineMaterial = Resources.Load<Material>(outlineMaterialPath);
                if (outlineMaterial == null)
                {
                    Debug.LogWarning($"[PuzzlePiece] No se pudo cargar el material outline en: {outlineMaterialPath}", gameObject);
                }
            }
        }

        public void OnGrab()
        {
            // A snapped piece ignores grabs. Only gravity is switched off and isKinematic is left
            // unchanged, so a free piece keeps its rigidbody simulated while it is carried.
            if (isSnapped) return;
            isGrabbed = true;
            rb.useGravity = false;
        }

        public void OnRelease()
        {
            isGrabbed = false;
            // A snapped piece stays kinematic. Otherwise physics and gravity resume, and the piece
            // falls from where it was let go.
            if (!isSnapped)
            {
                rb.isKinematic = false;
                rb.useGravity = true;
            }
        }

        public void SetSnapped(bool snapped, UnityEngine.Transform slotTransform = null)
        {
            isSnapped = snapped;
            isGrabbed = false;

            // Desactiva el outline al encajar
            SetOutlineActive(false);

            // When snapped, the body is kinematic with no gravity, so it stays fixed in the slot.
            // When unsnapped, it is dynamic with gravity.
            rb.isKinematic = snapped;
            rb.useGravity = !snapped;
            
            if (snapped && slotTransform != null)
            {
                transform.SetParent(slotTransform);
                // Zero local position and rotation place the piece exactly on the slot's pivot,
                // with the slot's orientation.
                transform.localPosition = UnityEngine.Vector3.zero;
                transform.localRotation = UnityEngine.Quaternion.identity;
                transform.localScale = originalScale;
                
                // Leftover velocities are cleared so that the frozen body carries none into a
                // later unsnap.
                rb.linearVelocity = UnityEngine.Vector3.zero;
                rb.angularVelocity = UnityEngine.Vector3.zero;
            }
            else
            {
                // Unsnapping, or snapping with no slot transform, moves the piece back to the
                // scene root.
                transform.SetParent(null);
            }
        }

        public void SetOutlineActive(bool active)
        {
            SetOutline(active);
        }

        private void SetOutline(bool active)
        {
            if (meshRenderer == null)
            {
                Debug.LogError($"[PuzzlePiece] meshRenderer no está asignado en {gameObject.name}", gameObject);
                return;
            }

            if (outlineMaterial == null)
            {
                Debug.LogError($"[PuzzlePiece] outlineMaterial no se pudo cargar en {gameObject.name}", gameObject);
                return;
            }

            // Repeated requests for the current state return here, so the material array is
            // rebuilt only on an actual change.
            if (active == isOutlineActive) return;

 
            isOutlineActive = active;
            // Shared materials, so reading the list makes no copy of the outline material.
            List<Material> newMaterials = new List<Material>(meshRenderer.sharedMaterials);

            if (active)
            {
                if (!newMaterials.Contains(outlineMaterial))
                {
                    // Added last, so each submesh keeps its own material and the outline draws
                    // as an extra pass.
                    newMaterials.Add(outlineMaterial);
                }
            }
            else
            {
                // Removal matches by material name, which also finds an instanced copy; the shader
                // is not compared, as the piece's own materials may use the same one.
                newMaterials.RemoveAll(m => m.name.Contains(outlineMaterial.name));
            }

            // For example, one body material plus the outline becomes a two-entry array, and
            // turning the outline off goes back to one entry.
            meshRenderer.materials = newMaterials.ToArray();
        }
     

        public bool IsGrabbed => isGrabbed;
        public bool IsSnapped => isSnapped;

    }
}
