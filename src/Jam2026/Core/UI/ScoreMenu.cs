/*
 * Leaderboard screen with only a back button, which is its default selection and returns to the
 * previous menu through the menu service.
 */
using UnityEngine;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Manages the Scores leaderboard screen.
	/// </summary>
	public class ScoreMenu : Menu
	{
		[SerializeField] private MainMenuButton _backButton;

		private void Awake()
		{
			SetupButton(_backButton);
			_backButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => MenuService?.Back());

			_firstSelectedButton = _backButton;
		}
	}
}
