/*
 * Win overlay that plays a win sound through the audio service when shown, and leaves for the main
 * menu scene when its back button is clicked.
 */
using UnityEngine;
using Jam2026.Core.ServiceLocation;
using UnityEngine.SceneManagement;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Manages the Win Menu overlay.
	/// </summary>
	public class WinMenu : Menu
	{
		[Header("Buttons")]
		[SerializeField] private MainMenuButton _backBtn;

		[Header("Audio")]
		[SerializeField] private AudioClip _winSound;

		private void Awake()
		{
			SetupButton(_backBtn);
			_backBtn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnBackClicked);

			_firstSelectedButton = _backBtn;
		}

		public override void Show()
		{
			base.Show();

			// Play fanfare audio
			IAudioService audioService = ServiceLocator.Get<IAudioService>();
			// The null-conditional call skips the sound when no audio service is registered.
			audioService?.PlaySFX(_winSound, 1f);
		}

		private void OnBackClicked()
		{
			SceneManager.LoadScene("MainMenu");
		}

		public override bool OnBackPressed()
		{
			// Un-cancellable: returns true, consuming the event.
			return true;
		}
	}
}
