using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Submenu controller for the Main Menu screen.
	/// Uses LeanTween for dynamic non-linear swapping (Slide In / Slide Out).
	/// </summary>
	public class MainMenu : Menu
	{
		[Header("Transition Settings")]
		[SerializeField] private float _tweenTime = 0.5f;
		/// <summary>
		/// Extra margin in pixels so panels sit fully past the screen edge, not just touching it.
		/// </summary>
		[SerializeField] private float _offsetScreen = 10f;
		[SerializeField] private LeanTweenType _easeIn = LeanTweenType.easeOutBack;
		[SerializeField] private LeanTweenType _easeOut = LeanTweenType.easeInSine;

		[Header("Specific Panels")]
		[SerializeField] private RectTransform _rightPanel;
		[SerializeField] private RectTransform _leftPanel;
		[SerializeField] private RectTransform _logoUpPanel;

		[Header("Specific Buttons")]
		[SerializeField] private MainMenuButton _newGameBtn;
		[SerializeField] private MainMenuButton _scoresBtn;
		[SerializeField] private MainMenuButton _creditsBtn;
		[SerializeField] private MainMenuButton _quitGameBtn;

		[Header("Navigation Links")]
		[SerializeField] private Menu _newMenu;
		[SerializeField] private Menu _creditsMenu;
		[SerializeField] private Menu _scoreMenu;

		// Calculated runtime path coordinates
		private Vector2 _leftInPos;
		private Vector2 _leftOutPos;

		private Vector2 _rightInPos;
		private Vector2 _rightOutPos;

		private Vector2 _logoInPos;
		private Vector2 _logoOutPos;

		/// <summary>
		/// In positions come from the scene layout at Awake, so Awake must run before any Show
		/// moves the panels.
		/// </summary>
		private void Awake()
		{
			// 1. Record our designer's layout as the 'In' view coordinates
			_leftInPos = _leftPanel.anchoredPosition;
			// Off-screen targets use Screen size at Awake; a later resolution change does not
			// update them.
			_leftOutPos = new Vector2(-Screen.width - _offsetScreen, _leftInPos.y);

			_rightInPos = _rightPanel.anchoredPosition;
			_rightOutPos = new Vector2(Screen.width + _offsetScreen, _rightInPos.y);

			_logoInPos = _logoUpPanel.anchoredPosition;
			_logoOutPos = new Vector2(_logoInPos.x, Screen.height + _offsetScreen);

			// 2. Hook up buttons to navigation/UI logic
			SetupButton(_newGameBtn);
			SetupButton(_scoresBtn);
			SetupButton(_creditsBtn);
			SetupButton(_quitGameBtn);

			_newGameBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnNewGameClicked);
			_scoresBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnScoresClicked);
			_creditsBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnCreditsClicked);
			_quitGameBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnQuitGameClicked);

			_firstSelectedButton = _newGameBtn;
		}

		public override void Show()
		{
			// 3. Clear any stale sequences on the panels
			LeanTween.cancel(_leftPanel.gameObject);
			LeanTween.cancel(_rightPanel.gameObject);
			LeanTween.cancel(_logoUpPanel.gameObject);

			// Snap coordinates off-screen instantly
			_leftPanel.anchoredPosition = _leftOutPos;
			_rightPanel.anchoredPosition = _rightOutPos;
			_logoUpPanel.anchoredPosition = _logoOutPos;

			// Handle button activation and state
			base.Show();

			// Animate sliding in (Using .setIgnoreTimeScale(true) so it works when timeScale is 0)
			LeanTween.move(_leftPanel, _leftInPos, _tweenTime).setEase(_easeIn).setIgnoreTimeScale(true);
			LeanTween.move(_rightPanel, _rightInPos, _tweenTime).setEase(_easeIn).setIgnoreTimeScale(true);
			LeanTween.move(_logoUpPanel, _logoInPos, _tweenTime).setEase(_easeIn).setIgnoreTimeScale(true);
		}

		public override void Hide()
		{
			// Cancel any existing in-flight animations
			LeanTween.cancel(_leftPanel.gameObject);
			LeanTween.cancel(_rightPanel.gameObject);
			LeanTween.cancel(_logoUpPanel.gameObject);

			// Animate sliding out
			LeanTween.move(_leftPanel, _leftOutPos, _tweenTime).setEase(_easeOut).setIgnoreTimeScale(true);
			LeanTween.move(_rightPanel, _rightOutPos, _tweenTime).setEase(_easeOut).setIgnoreTimeScale(true);

			// Deactivate only after the logo panel (our tracking listener) finishes transitioning off-screen
			LeanTween.move(_logoUpPanel, _logoOutPos, _tweenTime).setEase(_easeOut).setIgnoreTimeScale(true).setOnComplete(() =>
			{
				// Deactivating earlier would cut off the slide-out; player input is restored only
				// once it finishes.
				base.Hide();
			});
		}

		// --- Button Click Handlers ---

		private void OnNewGameClicked()
		{
			MenuService?.OpenMenu(_newMenu);
		}

		private void OnScoresClicked()
		{
			MenuService?.OpenMenu(_scoreMenu);
		}

		private void OnCreditsClicked()
		{
			MenuService?.OpenMenu(_creditsMenu);
		}

		private void OnQuitGameClicked()
		{
			Application.Quit();
		}
	}
}
