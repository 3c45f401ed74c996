/*
 * Drives one Simon tower's look. It flashes by setting the emission colour of one of its materials
 * for a set time and then restoring the colour that material had at startup. It adds or removes an
 * extra outline material when the input handler highlights it. The outline material comes from the
 * inspector or, failing that, from Resources at Start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jam2026.Core.Interactivity.PuzzleSystem.Simon
{
    public class SimonTower : MonoBehaviour
    {
        [Header("Settings")]
        [Tooltip("Unique ID for this tower (0-4 typically)")]
        public int towerID;
        
        [Tooltip("Color to emit when active")]
        [ColorUsage(false, true)] 
        public Color activeEmissionColor = Color.white;
        
        [Header("Visuals")]
        public MeshRenderer meshRenderer;
        [Tooltip("Material index to modify emission on (usually 0)")]
        public int materialIndex = 0;
        
        [Header("Outline Feedback")]
        [Tooltip("Path relativo a Resources folder para el material outline")]
        public string outlineMaterialPath = "Materials/SimonOutline";
        [Tooltip("Asigna aquí el material de outline si no está en Resources")]
        public Material outlineMaterial;
        
        /// <summary>
        /// A per-renderer copy, because reading MeshRenderer.materials instantiates the materials,
        /// so emission changes affect only this tower.
        /// </summary>
        private Material targetMaterial;
        /// <summary>
        /// Emission read in Awake; it stays at the default clear black if the material lacks
        /// _EmissionColor.
        /// </summary>
        private Color baseEmissionColor;
        private Coroutine flashCoroutine;
        private bool isOutlineActive = false;
        public bool IsOutlineActive => isOutlineActive;

        private void Awake()
        {
            if (meshRenderer == null) meshRenderer = GetComponent<MeshRenderer>();
            // If materialIndex is out of range, targetMaterial stays null and every emission
            // change is ignored.
            if (meshRenderer != null && meshRenderer.materials.Length > materialIndex)
            {
                targetMaterial = meshRenderer.materials[materialIndex];
                // Store initial emission as base (usually black/dim)
                if (targetMaterial.HasProperty("_EmissionColor"))
                {
                    baseEmissionColor = targetMaterial.GetColor("_EmissionColor");
                }
            }
        }
        
        private void Start()
        {
            // Fallback si no se asignó el material manualmente
            if (outlineMaterial == null)
            {
                // Resources.Load takes a path under a Resources folder, without extension, and
                // returns null when nothing matches.
                outlineMaterial = Resources.Load<Material>(outlineMaterialPath);
                if (outlineMaterial == null)
                {
                    Debug.LogWarning($"[SimonTower] No se pudo cargar el material outline en: {outlineMaterialPath}", gameObject);
                }
            }
        }
        
        public void SetOutlineActive(bool active)
        {
            // Método público para activar/desactivar outline (usado por el input handler)
            SetOutline(active);
        }
        
        private void SetOutline(bool active)
        {
            // Both checks run before the state guard, so a missing renderer or outline logs an
            // error on every highlight change and isOutlineActive stays unchanged.
            if (meshRenderer == null)
            {
                Debug.LogError($"[SimonTower] meshRenderer no está asignado en {gameObject.name}", gameObject);
                return;
            }
            
            if (outlineMaterial == null)
            {
                Debug.LogError($"[SimonTower] outlineMaterial no se pudo cargar en {gameObject.name}", gameObject);
                return;
            }
            
            // Calls that repeat the current state return early, so the handler's calls on each
            // change never stack copies of the outline.
            if (active == isOutlineActive) return;
            isOutlineActive = active;
            
            // Clonar array de materiales actuales (compartidos, para no copiar el outline)
            var currentMats = new List<Material>(meshRenderer.sharedMaterials);
            
            if (active)
            {
                // AÑADIR outline AL FINAL de la lista de materiales
                if (!currentMats.Contains(outlineMaterial))
                {
                    // Added last, so each submesh keeps its own material while the outline is
                    // shown.
                    currentMats.Add(outlineMaterial);
                }
            }
            else
            {
                // Remover outline (quitar de la lista) por nombre y no por shader: los
                // materiales propios de la torre pueden usar el mismo.
                currentMats.RemoveAll(m => m.name.Contains(outlineMaterial.name));
            }
            
            // Aplicar cambio
            meshRenderer.materials = currentMats.ToArray();
        }

        public void Flash(float duration)
        {
            Flash(activeEmissionColor, duration);
        }
        
        public void Flash(Color color, float duration)
        {
            // A new flash cuts any running one short, so the colour reverts only when the latest
            // flash ends. For example, a 0.2 s touch flash during a 0.5 s success flash reverts
            // 0.2 s after the touch.
            if (flashCoroutine != null) StopCoroutine(flashCoroutine);
            flashCoroutine = StartCoroutine(FlashRoutine(color, duration));
        }

        private System.Collections.IEnumerator FlashRoutine(Color color, float duration)
        {
            SetEmissionColor(color);
            yield return new WaitForSeconds(duration);
            SetEmissionColor(baseEmissionColor); // Revert to base state
            flashCoroutine = null;
        }
        
        /// <summary>
        /// Sets a steady on or off emission and cancels any flash, so that flash's later revert
        /// cannot override it.
        /// </summary>
        public void SetState(bool active)
        {
            if (flashCoroutine != null) 
            {
                StopCoroutine(flashCoroutine);
                flashCoroutine = null;
            }
            SetEmissionColor(active ? activeEmissionColor : baseEmissionColor);
        }

        private void SetEmissionColor(Color color)
        {
            if (targetMaterial == null) return;
            
            // Standard Shader:
            targetMaterial.SetColor("_EmissionColor", color);
            // The Standard shader renders emission only when the _EMISSION keyword is enabled.
            targetMaterial.EnableKeyword("_EMISSION");
        }
        
        // Player interaction event (touch)
        public void PlayerInteract()
        {
            // A short 0.2 s flash in the tower's active colour, used as touch feedback.
            Flash(0.2f);
        }
    }
}
