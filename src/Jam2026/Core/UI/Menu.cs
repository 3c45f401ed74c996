using UnityEngine;
using UnityEngine.EventSystems;
using Jam2026.Core.ServiceLocation;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Unified abstract base for any navigation screen or submenu.
	/// Handles visibility, input blocking rules, navigation pointers, custom hover audio, and safe custom hover animations.
	/// </summary>
	public abstract class Menu : MonoBehaviour
	{
		[Header("Base Navigation")]
		[SerializeField] protected MainMenuButton _firstSelectedButton;

		[Header("Base Settings")]
		[Tooltip("If true, this menu will pause player movement and unlock the cursor.")]
		[SerializeField] protected bool _stopsPlayer = true;
		[SerializeField] protected bool _rememberSelection = true;

		[Header("Base Audio")]
		[SerializeField] protected AudioClip _hoverSound;
		[SerializeField] protected float _hoverVolume = 1f;

		[Header("Base Juice")]
		[SerializeField] protected float _shakeStrength = 8f;
		[SerializeField] protected float _shakeTime = 0.15f;

		protected MainMenuButton _currentButton;
		protected MainMenuButton _lastSelectedButton;
		private bool _ignoreNextSound = false;

		/// <summary>
		/// Convenience property to query the global Menu Service.
		/// </summary>
		protected IMenuService MenuService => ServiceLocator.Get<IMenuService>();

		/// <summary>
		/// Activates this menu, activates UI, and selects default button.
		/// </summary>
		public virtual void Show()
		{
			// Activated first so later selection and EventSystem focus hit a live object.
			gameObject.SetActive(true);
			// Keeps the opening auto-select silent; the next SelectButton clears the flag.
			_ignoreNextSound = true;

			// Clear local cache for Stack re-pushes
			_currentButton = null;

			// If the menu covers the screen, stop player input and unlock cursor
			if (_stopsPlayer)
			{
				SetPlayerInput(false);
			}

			// Reset visual styling on both default and remembered buttons to prevent duplicate leftovers
			if (_firstSelectedButton != null)
			{
				// Both cleared because the remembered and default buttons may each still carry a
				// highlight from a past visit.
				_firstSelectedButton.SetSelected(false);
			}
			if (_lastSelectedButton != null)
			{
				_lastSelectedButton.SetSelected(false);
			}

			// Default to remembered button if configured, otherwise default first selected button
			if (_rememberSelection && _lastSelectedButton != null)
			{
				SelectButton(_lastSelectedButton);
			}
			else if (_firstSelectedButton != null)
			{
				SelectButton(_firstSelectedButton);
			}
		}

		/// <summary>
		/// Deactivates this menu, hides UI, and clears pointer.
		/// </summary>
		public virtual void Hide()
		{
			// Save current memory before wiping
			_lastSelectedButton = _currentButton;

			// Resume player input
			if (_stopsPlayer)
			{
				SetPlayerInput(true);
			}

			gameObject.SetActive(false);
		}

		private void SetPlayerInput(bool active)
		{
			// Looked up on each call; with no controller in the scene, as in the main menu, this
			// does nothing.
			var player = FindFirstObjectByType<Jam2026.Core.Player.FirstPersonController>();
			if (player != null)
			{
				player.SetInputActive(active);
			}
		}

		/// <summary>
		/// Default hook for handling back navigation.
		/// Override for custom behavior.
		/// </summary>
		public virtual bool OnBackPressed()
		{
			return false;
		}

		/// <summary>
		/// Registers EventTrigger callbacks onto a menu button to support mouse hover and navigation selection.
		/// </summary>
		protected void SetupButton(MainMenuButton btn)
		{
			if (btn == null) return;

			// Reuses an existing EventTrigger, but the entries are added each call, so calling
			// twice doubles the callbacks.
			EventTrigger trigger = btn.gameObject.GetComponent<EventTrigger>() ?? btn.gameObject.AddComponent<EventTrigger>();

			// Hover Enter
			EventTrigger.Entry entryEnter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
			entryEnter.callback.AddListener((data) =>
			{
				SelectButton(btn);
			});
			trigger.triggers.Add(entryEnter);

			// Selected via navigation
			EventTrigger.Entry entrySelect = new EventTrigger.Entry { eventID = EventTriggerType.Select };
			entrySelect.callback.AddListener((data) =>
			{
				SelectButton(btn);
			});
			trigger.triggers.Add(entrySelect);
		}

		/// <summary>
		/// Highlights a target button and shifts EventSystem ownership.
		/// </summary>
		protected virtual void SelectButton(MainMenuButton target)
		{
			if (target == null) return;

			// Prevent double-trigger stacking
			if (_currentButton == target)
			{
				return;
			}

			// Un-highlight old target
			if (_currentButton != null)
			{
				_currentButton.SetSelected(false);
			}

			// Set new local target
			_currentButton = target;
			_currentButton.SetSelected(true);

			// Move system focus
			if (UnityEngine.EventSystems.EventSystem.current != null &&
				UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != target.gameObject)
			{
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(target.gameObject);
			}

			// Play hover sound unless suppressed during initial setup/activation
			if (!_ignoreNextSound)
			{
				if (_hoverSound != null)
				{
					IAudioService audioService = ServiceLocator.Get<IAudioService>();
					audioService?.PlaySFX(_hoverSound, _hoverVolume);
				}
			}
			else
			{
				_ignoreNextSound = false;
			}

			// Shake juice
			LeanTween.cancel(_currentButton.gameObject);
			LeanTween.rotateAroundLocal(_currentButton.gameObject, Vector3.forward, _shakeStrength, _shakeTime)
					 .setEase(LeanTweenType.punch)
					 .setIgnoreTimeScale(true);
		}
	}
}
