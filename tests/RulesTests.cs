/*
 * Tests drive scenes with scripted commands, then check scene objects and the captured console
 * log. Each test loads a scene through Host and first deactivates the Enemy object. Run passes
 * each command string to Commands.Run in order. Assertions then find components by object name or
 * search the Log text.
 */
using Jam2026.Core.Interactivity.PuzzleSystem.Simon;
using Jam2026.Core.ServiceLocation;
using Jam2026.Core.UI;
using PuzzleSystem;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Rules the jobs rest on: menu history and selection, puzzle checks, mask repeats.</summary>
public class RulesTests : SceneTest
{
    [Fact]
    public void ReopeningTheActiveMenuPushesNothingAndAMenuRemembersItsSelection()
    {
        Host.Load("School");
        Run("send Enemy SetActive false", "wait 1");
        var menus = ServiceLocator.Get<IMenuService>();
        var pause = Object.FindFirstObjectByType<PauseMenu>(FindObjectsInactive.Include);
        menus.OpenMenu(pause);
        // The second OpenMenu on the already open pause menu must add no history, so one Back
        // returns to the HUD. An extra entry would leave PauseMenu found.
        menus.OpenMenu(pause);
        menus.Back();
        Assert.NotNull(Find("Canvas/HUD"));
        Assert.Null(Find("Canvas/PauseMenu"));

        Host.Load("MainMenu");
        Run("wait 40", "hover Credits", "click Scores", "wait 40", "click ScoresBack", "wait 40");
        // Credits was hovered before going to Scores, so it is still highlighted on return while
        // NewGame stays white.
        Assert.Equal(Color.yellow, Get<TextMeshProUGUI>("CreditsLabel").color);
        Assert.Equal(Color.white, Get<TextMeshProUGUI>("NewGameLabel").color);
    }

    [Fact]
    public void AnOrderedPuzzleWithMoreEntriesThanSlotsNeverCompletes()
    {
        Host.Load("School");
        Run("send Enemy SetActive false");
        // The extra "Lamp" makes the sequence longer than the slots. So placing the book fills
        // ShelfSlot, but the check logs Incomplete and the collider stays enabled.
        Get<PuzzleController>("Shelf").correctSequence.Add("Lamp");
        Run("place Player 12 0 3 0", "key F", "place Player 12 0 7 0", "key F");
        Assert.Same(Get<PuzzlePiece>("BookPiece"), Get<CorrectSlot>("ShelfSlot").currentPiece);
        Assert.Contains("Puzzle State Checked: Incomplete", Log);
        Assert.DoesNotContain("Puzzle Complete!", Log);
        Assert.True(Get<BoxCollider>("ShelfSlot").enabled);
    }

    [Fact]
    public void SimonIgnoresInputWhileItPlaysTheSequence()
    {
        Host.Load("School");
        Run("send Enemy SetActive false", "place Player 14 0 3.5 0", "wait 2", "key F", "wait 30");
        var simon = Get<SimonPuzzleController>("Simon");
        Assert.Equal(SimonPuzzleController.State.DisplayingSequence, simon.CurrentState);
        // This input arrives during DisplayingSequence, so it must not log a failure.
        Run("send Simon SubmitInput 2");
        Assert.DoesNotContain("Phase Failed!", Log);
        Run("wait 120", "send Simon SubmitInput 0", "send Simon SubmitInput 1");
        Assert.Contains("Phase 1 Complete!", Log);
    }

    [Fact]
    public void SettingTheMaskToItsCurrentStateIsSilent()
    {
        Host.Load("School");
        Run("send Enemy SetActive false", "wait 1", "send Player SetMaskActive false");
        Assert.DoesNotContain("Máscara", Log);
        Run("send Player SetMaskActive true", "send Player SetMaskActive true");
        // The two true calls produce exactly one MaskOn sound line. The earlier false call logged
        // nothing.
        Assert.Single(Log.Split('\n'), l => l.Contains("PlayOneShot MaskOn"));
    }
}
