/*
 * Holds the current game state as a service found through ServiceLocator, and announces each real
 * change on EventBus.
 */
using Jam2026.Core.ServiceLocation;
using UnityEngine;

namespace Jam2026.Core.Management
{
    public class GameStateManager : MonoBehaviour, IGameService
    {
        public GameState CurrentState { get; private set; }

        private void Awake()
        {
            ServiceLocator.Register<GameStateManager>(this);
        }

        private void OnDestroy()
        {
            ServiceLocator.Unregister<GameStateManager>(this);
        }

        public void SetState(GameState newState)
        {
            // Repeating the current state raises no event, and because the first state is the
            // enum's default, setting that value first is ignored too.
            if (CurrentState == newState) return;
            
            Debug.Log($"Game State Changed: {CurrentState} -> {newState}");
            CurrentState = newState;
            
            EventBus.TriggerStateChanged(newState);
        }
    }
}
