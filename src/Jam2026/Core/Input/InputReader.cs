/*
 * Wraps the four inspector-assigned input actions and answers polling questions about them. It
 * registers itself with ServiceLocator under its concrete type, so other code fetches it with
 * Get<InputReader>(). The actions are enabled and disabled together with this component.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Jam2026.Core.ServiceLocation;

namespace Jam2026.Core.Input
{
    public class InputReader : MonoBehaviour, IGameService
    {
        [Header("Input Actions")]
        public InputActionReference moveAction;
        public InputActionReference interactAction;
        public InputActionReference maskAction;
        public InputActionReference pauseAction;

        private void Awake()
        {
            ServiceLocator.Register<InputReader>(this);
        }

        private void OnEnable()
        {
            moveAction?.action.Enable();
            interactAction?.action.Enable();
            maskAction?.action.Enable();
            pauseAction?.action.Enable();
        }

        private void OnDisable()
        {
            moveAction?.action.Disable();
            interactAction?.action.Disable();
            maskAction?.action.Disable();
            pauseAction?.action.Disable();
        }
        
        private void OnDestroy()
        {
            ServiceLocator.Unregister<InputReader>(this);
        }

        /// <summary>
        /// Each getter returns a neutral value, either a zero vector or false, when its action
        /// reference is not assigned.
        /// </summary>
        public Vector2 GetMovementInput()
        {
            return moveAction != null ? moveAction.action.ReadValue<Vector2>() : Vector2.zero;
        }

        /// <summary>
        /// WasPressedThisFrame is true only during the frame of the press, so callers must poll
        /// every frame from Update or they will miss presses.
        /// </summary>
        public bool GetInteractPressed()
        {
            return interactAction != null && interactAction.action.WasPressedThisFrame();
        }
        
        public bool GetMaskTogglePressed()
        {
            return maskAction != null && maskAction.action.WasPressedThisFrame();
        }
        
        public bool GetPausePressed()
        {
             return pauseAction != null && pauseAction.action.WasPressedThisFrame();
        }
    }
}
