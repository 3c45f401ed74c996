/*
 * Tests the School puzzles: carrying pieces into slots, statue and shelf completion, the Simon
 * towers, the keypad order puzzle, and the win menu that opens after two solved puzzles. Pieces
 * are moved with Carry, which grabs and releases with F from fixed player positions. Progress is
 * read from materials, the log and the private solvedPuzzles count on GameManager.Instance.
 */
using System.Linq;
using Jam2026.Core;
using Jam2026.Core.Interactivity;
using Jam2026.Core.Interactivity.PuzzleSystem.Simon;
using Jam2026.Core.UI;
using PuzzleSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class PuzzleTests : SceneTest
{
    // Pieces lie at z 5 and slots at z 9: the piece is grabbed from z 3, the slot aimed at from z 7.
    static void Carry(float pieceX, float slotX) =>
        Run($"place Player {pieceX} 0 3 0", "key F", $"place Player {slotX} 0 7 0", "key F");

    /// <summary>
    /// A renderer counts as outlined when any of its shared materials uses a shader whose name ends
    /// in Outline.
    /// </summary>
    static bool Outlined(string name) => Get<Renderer>(name).sharedMaterials.Any(m => m.shader.name.EndsWith("Outline"));
    /// <summary>
    /// Reads the first shared material's _EmissionColor, which holds a tower's flash colour.
    /// </summary>
    static Color Emission(string tower) => Get<Renderer>(tower).sharedMaterials.First().GetColor("_EmissionColor");
    /// <summary>
    /// Reads GameManager's private solvedPuzzles counter.
    /// </summary>
    static int Solved() => Field<int>(GameManager.Instance, "solvedPuzzles");

    void School()
    {
        Host.Load("School");
        Run("send Enemy SetActive false");
    }

    [Fact]
    public void CrosshairOutlinesAPieceAndFEasesItToHoldDistance()
    {
        School();
        // From (8,0,4) the player faces the head piece; turning away removes the outline, and
        // turning back lets F grab it.
        Run("place Player 8 0 4 0", "wait 2");
        Assert.True(Outlined("HeadPiece"));
        Run("axis \"Mouse X\" 1 45");
        Assert.False(Outlined("HeadPiece"));

        Run("axis \"Mouse X\" -1 45", "key F");
        var head = Find("HeadPiece").transform;
        Assert.True(Get<PuzzlePiece>("HeadPiece").IsGrabbed);
        // Right after F the piece is partway, with z between 5.05 and 5.9. After 40 waits it sits
        // at (8,1.6,6), two metres ahead of the player at camera height.
        Assert.InRange(head.position.z, 5.05f, 5.9f);
        Run("wait 40");
        Assert.True(Vector3.Distance(new Vector3(8, 1.6f, 6), head.position) < 0.01f);
    }

    [Fact]
    public void HeldPieceLightsASlotThatTakesItAndACorrectSlotForAnotherIdRejectsIt()
    {
        School();
        Run("place Player 8 0 3 0", "key F", "place Player 8 0 7 0", "wait 2");
        var statueSlot = Get<Renderer>("StatueSlotA");
        Assert.True(statueSlot.enabled);
        // Holding a piece that fits makes the statue slot's renderer visible in cyan.
        Assert.Equal(Color.cyan, statueSlot.material.color);

        // Aiming at the shelf slot while holding the head piece hides both highlights and logs a
        // rejection that names Book as the expected piece.
        Run("place Player 12 0 7 0", "wait 2");
        Assert.False(statueSlot.enabled);
        Assert.False(Get<Renderer>("ShelfSlot").enabled);
        Assert.Contains("Pieza Head rechazada. Se esperaba Book", Log);
    }

    [Fact]
    public void ReleaseOverALitSlotSnapsThePieceAndElsewhereDropsIt()
    {
        School();
        Carry(8, 8);
        var head = Get<PuzzlePiece>("HeadPiece");
        var body = head.GetComponent<Rigidbody>();
        // Snapping parents the piece to the slot at zero local offset, makes its body kinematic
        // without gravity and clears the outline.
        Assert.Same(Find("StatueSlotA").transform, head.transform.parent);
        Assert.Equal(Vector3.zero, head.transform.localPosition);
        Assert.True(head.IsSnapped);
        Assert.True(body.isKinematic);
        Assert.False(body.useGravity);
        Assert.False(Outlined("HeadPiece"));
        Assert.Same(head, Get<PuzzleSlot>("StatueSlotA").currentPiece);

        // Turning 180 degrees before releasing aims at no slot, so the arm piece drops with
        // gravity and no parent.
        Run("place Player 9 0 3 0", "key F", "place Player 9 0 3 180", "key F");
        var arm = Get<PuzzlePiece>("ArmPiece");
        Assert.False(arm.IsGrabbed);
        Assert.False(arm.IsSnapped);
        Assert.Null(arm.transform.parent);
        Assert.True(arm.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void StatueCompletesOnceWithBothRequiredPiecesAndRejectsAWrongOne()
    {
        School();
        // The arm goes into the slot at x 8 and the head into the one at x 9. Nothing completes
        // after the first piece; after the second and CheckPuzzleStatus, one completion message
        // appears and one puzzle counts as solved.
        Carry(9, 8);
        Assert.DoesNotContain("completado", Log);
        Carry(8, 9);
        Run("send Statue CheckPuzzleStatus");
        Assert.Equal(1, Count("Statue completado!"));
        Assert.Equal(1, Solved());

        // After School reloads, pairing the piece at x 10 with the head logs Repetida; there is no
        // new completion and the fresh counter stays at 0.
        Run("scene School", "send Enemy SetActive false");
        Carry(10, 8);
        Carry(8, 9);
        Assert.Contains("Repetida", Log);
        Assert.Equal(1, Count("Statue completado!"));
        Assert.Equal(0, Solved());
    }

    [Fact]
    public void ShelfCompletesWithTheBookAndStopsSnapping()
    {
        School();
        var collider = Get<BoxCollider>("ShelfSlot");
        // Solving the shelf disables its collider, so no further piece snaps there, and no
        // exception is logged.
        Assert.True(collider.enabled);
        Carry(12, 12);
        Assert.Same(Get<PuzzlePiece>("BookPiece"), Get<CorrectSlot>("ShelfSlot").currentPiece);
        Assert.Contains("Puzzle Complete!", Log);
        Assert.False(collider.enabled);
        Assert.DoesNotContain("Exception", Log);
    }

    [Fact]
    public void SimonFlashesPhasesTakesInputFailsRetriesAndCompletes()
    {
        School();
        var simon = Get<SimonPuzzleController>("Simon");
        // Pressing F at (14,0,3.5) starts the puzzle; pressing it again at the end must not log a
        // second start.
        Run("place Player 14 0 3.5 0", "wait 2", "key F");
        Assert.Equal(1, Count("Simon Puzzle Started"));

        // Phase 1, speed 1: a second's pause, then tower 0 lit for half a second.
        Run("wait 63");
        Assert.Equal(Color.red, Emission("SimonTower0"));
        Run("wait 30");
        Assert.Equal(Color.black, Emission("SimonTower0"));
        // Once the tower goes dark the sequence is still displaying, and 60 waits later the puzzle
        // awaits input.
        Assert.Equal(SimonPuzzleController.State.DisplayingSequence, simon.CurrentState);
        Run("wait 60");
        Assert.Equal(SimonPuzzleController.State.AwaitingInput, simon.CurrentState);

        // A wrong tower fails and replays the phase.
        Run("place Player 19 0 6 0", "wait 1");
        // From x 19 the crosshair outlines tower 2, which is wrong for phase 1. Pressing E fails
        // the phase, shows the failure colour on tower 1, and within 240 waits phase 1 has played
        // again.
        Assert.True(Outlined("SimonTower2"));
        Run("key E");
        Assert.Contains("Phase Failed!", Log);
        Assert.Equal(simon.failureColor, Emission("SimonTower1"));
        Run("wait 240");
        Assert.Equal(2, Count("Phase 1 Sequence Played. Awaiting Input."));

        // Pressing E from x 16 and then x 17.5 gives the right phase-1 order. Tower 2 shows the
        // success colour, the state rests Idle for 58 waits, and by 62 it is displaying phase 2.
        Run("place Player 16 0 6 0", "key E", "place Player 17.5 0 6 0", "key E");
        Assert.Contains("Phase 1 Complete!", Log);
        Assert.Equal(simon.successColor, Emission("SimonTower2"));
        Run("wait 58");
        Assert.Equal(SimonPuzzleController.State.Idle, simon.CurrentState);
        Run("wait 4");
        Assert.Equal(SimonPuzzleController.State.DisplayingSequence, simon.CurrentState);

        // Phase 2, speed 2: tower 2 lit for a quarter second only.
        Run("wait 63");
        // At speed 2 the lit time halves: tower 2 is blue after 63 waits and dark 14 waits later.
        Assert.Equal(Color.blue, Emission("SimonTower2"));
        Run("wait 14");
        Assert.Equal(Color.black, Emission("SimonTower2"));
        // Phase 2 is entered from x 19, 16 and 17.5; 62 waits after that the puzzle completes and
        // adds one to solvedPuzzles.
        Run("wait 60", "place Player 19 0 6 0", "key E", "place Player 16 0 6 0", "key E", "place Player 17.5 0 6 0", "key E");
        Assert.Contains("Phase 2 Complete!", Log);
        Run("wait 62");
        Assert.Contains("Simon Puzzle Fully Completed!", Log);
        Assert.Equal(SimonPuzzleController.State.Completed, simon.CurrentState);
        Assert.Equal(1, Solved());
        Run("place Player 14 0 3.5 0", "key F");
        Assert.Equal(1, Count("Simon Puzzle Started"));
    }

    [Fact]
    public void KeypadSolvesOnTheRightOrderAndResetsOnAWrongNumber()
    {
        School();
        // The sequence 3, 1, 5 breaks the order and resets once, and 3, 1, 2 solves it; after
        // that, a wrong 7 neither resets nor solves again.
        Run("send Keypad RegisterInput 3", "send Keypad RegisterInput 1", "send Keypad RegisterInput 5");
        Assert.Equal(1, Count("Puzzle Reset"));
        Run("send Keypad RegisterInput 3", "send Keypad RegisterInput 1", "send Keypad RegisterInput 2");
        Assert.Contains("Puzzle Keypad Solved!", Log);
        Assert.True(Get<OrderPuzzle>("Keypad").IsCompleted);
        Run("send Keypad RegisterInput 7");
        Assert.Equal(1, Count("Puzzle Reset"));
        Assert.Equal(1, Count("Solved!"));
    }

    [Fact]
    public void SecondSolvedPuzzleOpensTheWinMenuAndItsBackButtonLoadsMainMenu()
    {
        Host.Load("School");
        // The enemy is left active here so the win can be seen to deactivate it; the first
        // OnPuzzleSolved leaves the win menu closed.
        Run("wait 1", "send GameManager OnPuzzleSolved");
        var hud = Get<HUDMenu>("Canvas/HUD");
        var enemy = Find("Enemy");
        Assert.True(enemy.activeSelf);
        Assert.Null(Find("Canvas/WinMenu"));

        // The second solve opens the win menu, hides the HUD and stops its timer, plays the
        // fanfare, selects WinBack and deactivates the enemy.
        Run("send GameManager OnPuzzleSolved");
        Assert.NotNull(Find("Canvas/WinMenu"));
        Assert.False(hud.gameObject.activeSelf);
        Assert.False(Field<bool>(hud, "_isRunning"));
        Assert.Contains("[Audio] SFX_Source: PlayOneShot Fanfare volume 1.00", Log);
        Assert.Same(Find("Canvas/WinMenu/WinBack"), EventSystem.current.currentSelectedGameObject);
        Assert.False(enemy.activeSelf);

        // Back leaves the win menu open and the HUD hidden; only the WinBack button leaves,
        // loading MainMenu.
        Run("send Canvas Back");
        Assert.NotNull(Find("Canvas/WinMenu"));
        Assert.False(hud.gameObject.activeSelf);
        Run("click WinBack");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
