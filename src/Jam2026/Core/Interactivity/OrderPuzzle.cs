/*
 * Defines a puzzle base with a completion flag, and an ordered-input puzzle that records values
 * one at a time and checks them after each one against an inspector-set sequence.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jam2026.Core.Interactivity
{
    public abstract class Puzzle : MonoBehaviour
    {
        public bool IsCompleted { get; protected set; }
        public abstract void CheckCompletion();
    }

    public class OrderPuzzle : Puzzle
    {
        [Header("Puzzle Settings")]
        [SerializeField] private List<int> correctSequence;
        
        private List<int> _currentInput = new List<int>();

        public void RegisterInput(int value)
        {
            // Once completed, further input is ignored; ResetPuzzle does not clear IsCompleted.
            if (IsCompleted) return;

            _currentInput.Add(value);
            CheckCompletion();
        }

        public void ResetPuzzle()
        {
            _currentInput.Clear();
            Debug.Log("Puzzle Reset");
        }

        public override void CheckCompletion()
        {
            if (_currentInput.Count > correctSequence.Count)
            {
                ResetPuzzle();
                return;
            }

            // Check if current inputs match the beginning of the correct sequence
            for (int i = 0; i < _currentInput.Count; i++)
            {
                // Any mismatch clears all input, the wrong value included, so the player starts
                // again from the first element. For example, with sequence 3,1,2, entering 3,1,5
                // leaves an empty list.
                if (_currentInput[i] != correctSequence[i])
                {
                    ResetPuzzle();
                    return;
                }
            }

            // Check if we solved it
            if (_currentInput.Count == correctSequence.Count)
            {
                IsCompleted = true;
                OnPuzzleSolved();
            }
        }

        private void OnPuzzleSolved()
        {
            Debug.Log($"Puzzle {name} Solved!");
        }
    }
}
