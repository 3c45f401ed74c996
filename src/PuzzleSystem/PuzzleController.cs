/*
 * Checks an ordered sequence puzzle. Slots hold pieces and report each snap and eject back here.
 * CheckPuzzleStatus fires OnPuzzleComplete when, for every index i, slot i holds a piece whose ID
 * equals correctSequence[i]. Start assigns this controller to every listed slot so that their
 * notifications reach it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PuzzleSystem;

namespace PuzzleSystem
{
    public class PuzzleController : MonoBehaviour
    {
        [Header("Configuration")]
        [Tooltip("The ordered list of slots in the scene that make up the sequence.")]
        public List<PuzzleSlot> slots;

        [Tooltip("The correct sequence of PuzzlePiece IDs required to solve the puzzle.")]
        public List<string> correctSequence;


        [Header("Events")]
        public UnityEvent OnPuzzleComplete;

        private void Start()
        {
            // Auto-assign this controller to all provided slots
            foreach (var slot in slots)
            {
                slot.controller = this;
            }
        }

        public virtual void CheckPuzzleStatus()
        {
            if (slots == null || slots.Count == 0) return;
            if (correctSequence == null || correctSequence.Count == 0) return;

            // We assume the puzzle is solved until we find a mismatch
            bool isComplete = true;

            // Check if there are enough slots for the sequence
            for (int i = 0; i < correctSequence.Count; i++)
            {
                // When there are fewer slots than sequence entries, the puzzle can never complete.
                if (i >= slots.Count)
                {
                    isComplete = false;
                    break;
                }

                PuzzleSlot slot = slots[i];

                // Wrong slot found (missing, empty or incorrect item)
                if (slot == null || !slot.IsOccupied() || slot.currentPiece.pieceID != correctSequence[i])
                {
                    // For example, with the sequence [A, B] and slot 1 empty, the check stops
                    // here. Slots beyond the sequence length are never checked.
                    isComplete = false;
                    break;
                }
            }

            if (isComplete)
            {
                Debug.Log("Puzzle Complete!");
                // Fires again each time a check passes, not only the first time.
                OnPuzzleComplete?.Invoke();
            }
            else
            {
                Debug.Log("Puzzle State Checked: Incomplete");
            }
        }
    }
}
