/*
 * Asset holding one Simon level: the phases are played in list order, each with its tower ID
 * sequence and a speed multiplier that divides the base flash time and interval, so a multiplier
 * of 2 plays twice as fast.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jam2026.Core.Interactivity.PuzzleSystem.Simon
{
    [CreateAssetMenu(fileName = "NewSimonSequence", menuName = "Puzzles/Simon/Sequence Data")]
    public class SimonSequenceData : ScriptableObject
    {
        [System.Serializable]
        public class PhaseData
        {
            /// <summary>
            /// IDs are matched against SimonTower.towerID; the controller skips any ID without a
            /// tower.
            /// </summary>
            [Tooltip("Sequence of Tower IDs (0-4) to play for this phase")]
            public List<int> sequence;

            [Tooltip("Speed multiplier for this phase. 1.0 = normal speed.")]
            public float speedMultiplier = 1f;
        }

        [Header("Level Configuration")]
        [Tooltip("List of phases for this level. Each phase adds complexity.")]
        public List<PhaseData> phases;

        [Tooltip("Base duration (seconds) a tower stays lit during playback.")]
        public float baseFlashDuration = 0.5f;

        [Tooltip("Base delay (seconds) between flashes.")]
        public float baseInterval = 0.2f;
    }
}
