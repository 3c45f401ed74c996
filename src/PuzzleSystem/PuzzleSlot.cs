/*
 * A place a puzzle piece can be snapped into. It holds at most one piece and reports each snap and
 * eject to its controller. Its renderer serves only as a hover highlight: hidden in Awake, and
 * shown in hoverColor while a held piece that it accepts is aimed at it. Subclasses override the
 * snap rule and the hover display.
 */
using UnityEngine;
using PuzzleSystem;

namespace PuzzleSystem
{
    public class PuzzleSlot : MonoBehaviour
    {
        [Header("Base Settings")]
        public PuzzleController controller;
        public Renderer slotRenderer;
        public Color hoverColor = Color.cyan;

        [Header("Base State")]
        public PuzzlePiece currentPiece;

        protected Collider snapCollider;

        protected virtual void Awake()
        {
            if (slotRenderer == null) 
            slotRenderer = GetComponent<Renderer>();

            snapCollider = GetComponent<Collider>();

            if (slotRenderer != null) 
            slotRenderer.enabled = false;
        }

        public bool IsOccupied()
        {
            return currentPiece != null;
        }

        public virtual bool CanSnap(PuzzlePiece piece)
        {
            // The base rule ignores the piece itself: any piece fits an empty slot.
            if (currentPiece != null) return false;
            return true;
        }

        public virtual void SnapPiece(PuzzlePiece piece)
        {
            if (piece == null) return;

            if (currentPiece != null)
            {
                // An existing occupant is ejected first, so the controller is notified twice: once
                // with the slot empty and once with the new piece.
                EjectPiece();
            }

            currentPiece = piece;
            currentPiece.SetSnapped(true, transform);
            NotifyController();
        }

        public virtual void EjectPiece()
        {
            if (currentPiece != null)
            {
                currentPiece.SetSnapped(false);
                currentPiece = null;
                NotifyController();
            }
        }

        public virtual void SetHoverState(bool isHovering, PuzzlePiece piece)
        {
            if (slotRenderer != null)
            {
                slotRenderer.enabled = isHovering;
                if(isHovering)
                {
                    slotRenderer.material.color = hoverColor;
                }
            }
        }

        public virtual void TurnOffSnaping()
        {
            snapCollider.enabled = false;
        }

        protected void NotifyController()
        {
            // controller must be set, which PuzzleController.Start does for the slots in its list.
            // A slot that is in no list has no controller.
            controller.CheckPuzzleStatus();
        }
    }
}
