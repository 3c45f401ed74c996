/*
 * Pause overlay that freezes gameplay by setting Time.timeScale to 0 while shown and back to 1 on
 * hide. Resume asks the menu service to go back, and quit loads the main menu scene directly.
 */
using UnityEngine;
using Jam2026.Core.ServiceLocation;
using UnityEngine.SceneManagement;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Manages the Pause Menu overlay during gameplay.
	/// </summary>
	public class PauseMenu : Menu
	{
		[Header("Buttons")]
		[SerializeField] private MainMenuButton _resumeBtn;
		[SerializeField] private MainMenuButton _quitBtn;

		private void Awake()
		{
			SetupButton(_resumeBtn);
			_resumeBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnResumeClicked);

			SetupButton(_quitBtn);
			_quitBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnQuitClicked);

			_firstSelectedButton = _resumeBtn;
		}

		public override void Show()
		{
			base.Show();
			Time.timeScale = 0f; // Freezes the game
		}

		public override void Hide()
		{
			Time.timeScale = 1f; // Unfreezes the game
			base.Hide();
		}

		private void OnResumeClicked()
		{
			MenuService?.Back();
		}

		private void OnQuitClicked()
		{
			// Time.timeScale carries across scene loads, so without this reset the next scene
			// would start with time frozen.
			Time.timeScale = 1f; // Reset before leaving
			Debug.Log("Quitting to Main Menu...");
			SceneManager.LoadScene("MainMenu");
		}
	}
}
