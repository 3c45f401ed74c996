/*
 * Tracks whether the player last used keyboard and mouse or a gamepad by watching every Input
 * System action globally while enabled, and exposes the result as CurrentControlScheme.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Jam2026.Core.Input
{
    public class DeviceDetector : MonoBehaviour
    {
        public enum ControlScheme
        {
            Keyboard,
            Gamepad
        }

        /// <summary>
        /// Starts as Keyboard, the enum's first value, until an action is performed.
        /// </summary>
        public ControlScheme CurrentControlScheme { get; private set; }

        private void OnEnable()
        {
            InputSystem.onActionChange += OnActionChange;
        }

        private void OnDisable()
        {
            InputSystem.onActionChange -= OnActionChange;
        }

        private void OnActionChange(object obj, InputActionChange change)
        {
            if (change == InputActionChange.ActionPerformed)
            {
                var inputAction = (InputAction)obj;
                var activeControl = inputAction.activeControl;
                
                if (activeControl != null && activeControl.device != null)
                {
                    // Mouse input counts as Keyboard; devices that are neither, such as a
                    // touchscreen, leave the scheme unchanged.
                    if (activeControl.device is Keyboard || activeControl.device is Mouse)
                    {
                        CurrentControlScheme = ControlScheme.Keyboard;
                    }
                    else if (activeControl.device is Gamepad)
                    {
                        CurrentControlScheme = ControlScheme.Gamepad;
                    }
                }
            }
        }
    }
}
