/*
 * Keeps one active menu and a history stack, and is registered in ServiceLocator as IMenuService.
 * OpenMenu hides the current menu and stacks it before showing the new one. Back first lets the
 * active menu consume the press, then returns to the previous menu. Escape opens the pause menu
 * from any screen.
 */
using System.Collections.Generic;
using Jam2026.Core.ServiceLocation;
using UnityEngine;

namespace Jam2026.Core.UI
{
    public class MenuController : MonoBehaviour, IMenuService, IGameService
    {
        [Header("Setup")]
        [Tooltip("The menu that opens automatically when the game starts.")]
        [SerializeField] private Menu _initialMenu;

        private Menu _activeMenu;
        /// <summary>
        /// Opening A, then B, then C leaves A and B here with C active; Back then shows B and
        /// leaves only A.
        /// </summary>
        private Stack<Menu> _historyStack = new Stack<Menu>();

        private void Awake()
        {
            ServiceLocator.Register<IMenuService>(this);
        }

        private void Start()
        {
            if (_initialMenu != null)
            {
                OpenMenu(_initialMenu);
            }
        }

        private void OnDestroy()
        {
            ServiceLocator.Unregister<IMenuService>(this);
        }

        private void Update()
        {
            // ESC Handling globally
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                // Inactive objects are searched too, and Escape does nothing while the pause menu
                // is already active.
                var pauseMenu = FindFirstObjectByType<PauseMenu>(FindObjectsInactive.Include);
                if (pauseMenu != null && !pauseMenu.gameObject.activeSelf)
                {
                    ServiceLocator.Get<IMenuService>().OpenMenu(pauseMenu);
                }
            }
        }

        public void OpenMenu(Menu newMenu)
        {
            if (newMenu == null) return;
            
            // Reopening the active menu is ignored, so it is never pushed onto its own history.
            if (_activeMenu == newMenu) return;

            // Hide the current menu and push it to history
            if (_activeMenu != null)
            {
                _activeMenu.Hide();
                _historyStack.Push(_activeMenu);
            }

            _activeMenu = newMenu;
            _activeMenu.Show();
        }

        public void Back()
        {
            if (_activeMenu != null)
            {
                bool claimedInternally = _activeMenu.OnBackPressed();
                if (claimedInternally)
                {
                    return; // Menu handled it (e.g. internal wheel navigation)
                }
            }

            // With no history, the root menu stays shown.
            if (_historyStack.Count <= 0) return;

            // Hide current
            if (_activeMenu != null)
            {
                _activeMenu.Hide();
            }

            // Pop and show previous
            _activeMenu = _historyStack.Pop();
            _activeMenu.Show();
        }
    }
}
