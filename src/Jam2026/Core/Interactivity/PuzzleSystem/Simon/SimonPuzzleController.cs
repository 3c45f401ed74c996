/*
 * Runs a Simon memory puzzle as a state machine over the phases in a SimonSequenceData asset.
 * StartPuzzle begins phase 0. Each phase waits, flashes its tower sequence, then accepts
 * SubmitInput calls that must match that sequence in order. A full match advances to the next
 * phase after a pause, a wrong ID replays the same phase, and running past the last phase
 * completes the puzzle. The UnityEvents report start, phase success, phase failure and completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Jam2026.Core.Interactivity.PuzzleSystem.Simon
{
    public class SimonPuzzleController : MonoBehaviour
    {
        public enum State
        {
            Idle,
            DisplayingSequence,
            AwaitingInput,
            Completed,
            Failed
        }

        [Header("Configuration")]
        public SimonSequenceData levelData;
        public List<SimonTower> towers;

        [Header("Feedback Colors")]
        [ColorUsage(false, true)] public Color successColor = Color.green * 2f; // HDR for bloom
        [ColorUsage(false, true)] public Color failureColor = Color.red * 2f;

        [Header("Events")]
        public UnityEvent OnSimonStart;
        public UnityEvent OnPhaseComplete;
        public UnityEvent OnPhaseFail;
        public UnityEvent OnPuzzleComplete;

        [Header("Debug")]
        [SerializeField] private State currentState = State.Idle;
        [SerializeField] private int currentPhaseIndex = 0;
        /// <summary>
        /// Position within the current phase's sequence of the next expected ID; reset at each
        /// phase start.
        /// </summary>
        [SerializeField] private int inputIndex = 0;
        
        /// <summary>
        /// Held so StartPhase can stop an earlier playback before starting another.
        /// </summary>
        private Coroutine sequenceCoroutine;
        
        public State CurrentState => currentState;

        public void StartPuzzle()
        {
            // Starting is accepted only from Idle, Failed or Completed, so a finished puzzle can
            // be replayed from phase 0.
            if (currentState != State.Idle && currentState != State.Failed && currentState != State.Completed)
                return;

            Debug.Log("Simon Puzzle Started");
            OnSimonStart?.Invoke();
            currentPhaseIndex = 0;
            StartPhase(currentPhaseIndex);
        }

        private void StartPhase(int index)
        {
            // A missing asset or an index past the last phase ends the puzzle, so the last
            // PhaseCompleted leads here through WaitAndNextPhase.
            if (levelData == null || index >= levelData.phases.Count)
            {
                CompletePuzzle();
                return;
            }

            inputIndex = 0;
            currentState = State.DisplayingSequence;
            
            if (sequenceCoroutine != null) StopCoroutine(sequenceCoroutine);
            sequenceCoroutine = StartCoroutine(PlaySequenceRoutine(levelData.phases[index]));
        }

        private IEnumerator PlaySequenceRoutine(SimonSequenceData.PhaseData phase)
        {
            yield return new WaitForSeconds(1.0f); // Initial delay

            // Both timings are divided by the phase's speedMultiplier. Base values of 0.5 and 0.2
            // at multiplier 2 give 0.25 s lit and a 0.1 s gap, so each step takes 0.35 s after the
            // 1 s lead-in.
            float flashDuration = levelData.baseFlashDuration / phase.speedMultiplier;
            float interval = levelData.baseInterval / phase.speedMultiplier;

            foreach (int id in phase.sequence)
            {
                var tower = GetTower(id);
                // An ID with no matching tower still uses its time slot, so the rhythm is kept.
                if (tower != null) tower.Flash(flashDuration);
                
                yield return new WaitForSeconds(flashDuration + interval);
            }

            // Input opens only after the last flash's full slot has elapsed.
            currentState = State.AwaitingInput;
            Debug.Log($"Phase {currentPhaseIndex + 1} Sequence Played. Awaiting Input.");
        }

        public void SubmitInput(int towerID)
        {
            if (currentState != State.AwaitingInput) return;

            // Visual feedback for the player interacting
            var tower = GetTower(towerID);
            if (tower != null) tower.PlayerInteract();

            var phase = levelData.phases[currentPhaseIndex];
            int expectedID = phase.sequence[inputIndex];

            if (towerID == expectedID)
            {
                // Correct
                inputIndex++;
                if (inputIndex >= phase.sequence.Count)
                {
                    PhaseCompleted();
                }
            }
            else
            {
                // Wrong
                FailPhase();
            }
        }

        private void PhaseCompleted()
        {
            Debug.Log($"Phase {currentPhaseIndex + 1} Complete!");
            OnPhaseComplete?.Invoke();
            // Idle serves as the pause between phases, so SubmitInput drops presses until the next
            // sequence has played.
            currentState = State.Idle; // Pause state
            
            // Visual Success Feedback (All towers flash green)
            foreach (var t in towers) t.Flash(successColor, 0.5f);

            currentPhaseIndex++;
            
            // Wait a moment before next phase
            StartCoroutine(WaitAndNextPhase());
        }

        private IEnumerator WaitAndNextPhase()
        {
            yield return new WaitForSeconds(1.0f);
            StartPhase(currentPhaseIndex);
        }

        private void FailPhase()
        {
            Debug.Log("Phase Failed!");
            OnPhaseFail?.Invoke();
            // Failed also blocks SubmitInput until the retry replays the phase, where inputIndex
            // restarts at zero.
            currentState = State.Failed;

            // Visual Error Feedback (All towers flash red)
            foreach (var t in towers) t.Flash(failureColor, 0.5f);

            // Retry the phase after a delay.
            StartCoroutine(RetryPhaseRoutine());
        }

        private IEnumerator RetryPhaseRoutine()
        {
            yield return new WaitForSeconds(1.5f);
            StartPhase(currentPhaseIndex);
        }

        private void CompletePuzzle()
        {
            Debug.Log("Simon Puzzle Fully Completed!");
            currentState = State.Completed;
            OnPuzzleComplete?.Invoke();
        }

        private SimonTower GetTower(int id)
        {
            // List.Find returns the first tower with the ID, or null; when IDs are duplicated,
            // later towers are never chosen.
            return towers.Find(t => t.towerID == id);
        }
    }
}
