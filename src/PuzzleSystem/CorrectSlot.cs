/*
 * A puzzle slot that accepts a piece only when its ID equals requiredPieceID, in addition to the
 * base rule that the slot must be empty. Rejected pieces are logged, and the hover highlight
 * appears only for pieces the slot would accept.
 */
using UnityEngine;
using PuzzleSystem;

namespace PuzzleSystem
{
    public class CorrectSlot : PuzzleSlot
    {
        [Header("Validation Settings")]
        [Tooltip("El ID que debe tener la pieza para encajar aquí")]
        public string requiredPieceID;

        public override bool CanSnap(PuzzlePiece piece)
        {
            bool valid = base.CanSnap(piece);

            // A null piece never matches, so CanSnap(null) returns false even though the base
            // check ignores its argument.
            bool matches = piece != null && piece.pieceID == requiredPieceID;
            
            if (piece != null && !matches)
            {
                Debug.Log($"<color=orange>Slot {gameObject.name}:</color> Pieza {piece.pieceID} rechazada. Se esperaba {requiredPieceID}");
            }

            return valid && matches;
        }

        public override void TurnOffSnaping()
        {
            snapCollider.enabled = false;
        }

        public override void SetHoverState(bool isHovering, PuzzlePiece piece)
        {
            if (slotRenderer != null)
            {
                // Going through CanSnap means a piece with the wrong ID leaves the renderer
                // disabled even while it is hovering.
                bool showHover = isHovering && CanSnap(piece);
                slotRenderer.enabled = showHover;
                if (showHover)
                {
                    slotRenderer.material.color = hoverColor;
                }
            }
        }
    }
}
