using System.Collections.Generic;
using UnityEngine;
using PuzzleSystem;

namespace Jam2026.Core
{
    /// <summary>
    /// Unordered variant: every slot must be filled and together the slots must hold exactly the
    /// IDs in requiredPieceIDs, matching duplicates by count.
    /// </summary>
    public class StatueController : PuzzleController
    {
        [Header("Requirements")]
        [Tooltip("Lista de IDs necesarios. El orden aquí no importa.")]
        public List<string> requiredPieceIDs;

        private bool isCompleted = false;

        public override void CheckPuzzleStatus()
        {
            // Completion is final; later ejects do not undo it.
            if (isCompleted) return;

            // 1. ¿Están llenos todos los slots?
            foreach (var slot in slots)
            {
                // Any empty slot stops the check without logging.
                if (!slot.IsOccupied())
                {
                    return; // Todavía faltan piezas
                }
            }
         
            // 2. ¿Tenemos las piezas exactas (sin repetidos y sin faltantes)?
            List<string> missingIDs = new List<string>(requiredPieceIDs);

            foreach (var slot in slots)
            {
                string id = slot.currentPiece.pieceID;
                

                // Each found ID removes one copy, so a required ID listed twice needs two matching
                // pieces.
                if (missingIDs.Contains(id))
                {
                    missingIDs.Remove(id);
                }
                else
                {
                    // Si no encuentra el ID, la pieza no es válida o está repetida
                    Debug.Log("Repetida");
                    return;
                }
            }

            // Si me quedo sin Faltantes validos, la estatua se ha completado
            if (missingIDs.Count == 0)
            {
                CompleteAssembly();
            }

            Debug.Log("Needed: "+missingIDs.Count);
            
        }

        private void CompleteAssembly()
        {
            isCompleted = true;
            Debug.Log($"<color=green>{gameObject.name} completado!</color>");
            OnPuzzleComplete?.Invoke();
        }
    }
}
