/*
 * Static events let senders reach listeners without holding references to them. A Trigger call
 * reaches every attached handler and does nothing when none are attached, and handlers stay
 * subscribed until removed.
 */
using System;
using UnityEngine;

namespace Jam2026.Core.Management
{
    public static class EventBus
    {
        public static event Action<GameState> OnStateChanged;
        public static event Action<bool> OnMaskToggle;
        public static event Action OnPlayerDeath;

        public static void TriggerStateChanged(GameState newState) => OnStateChanged?.Invoke(newState);
        public static void TriggerMaskToggle(bool isVisible) => OnMaskToggle?.Invoke(isVisible);
        public static void TriggerPlayerDeath() => OnPlayerDeath?.Invoke();
    }
}
