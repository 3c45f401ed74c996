using UnityEngine;

namespace Jam2026.Core.UI
{
	/// <summary>
	/// Specific manager for the Main Menu scene. 
	/// Inherits the full Menu Service/Stack driver from MenuController.
	/// </summary>
	public class MainMenuController : MenuController
	{
		// This class acts as the root anchor of the Main Menu scene.
		// It inherits all the automatic Service locator / stack handling from
		// the base MenuController class, requiring no code changes here!
	}
}
