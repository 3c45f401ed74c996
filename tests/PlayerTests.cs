/*
 * Exercises the first-person player in School through input commands and checks transforms against
 * expected numbers within a small tolerance. xUnit creates a new instance for each test, so the
 * constructor reloads the scene and deactivates the enemy every time, and each case starts with
 * the player at the origin.
 */
using Jam2026.Core.Input;
using Jam2026.Core.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The School scene's player: walk, look, pointer, hide, mask, input actions.</summary>
public class PlayerTests : SceneTest
{
    /// <summary>
    /// Default tolerance used by Near: 0.01 in metres or degrees.
    /// </summary>
    const float Tol = 0.01f;

    public PlayerTests()
    {
        Host.Load("School");
        Run("send Enemy SetActive false", "wait 2");
    }

    static Transform Player => Find("Player").transform;
    static Transform Camera => Find("PlayerCamera").transform;
    /// <summary>
    /// Transform.Find also returns inactive children, which Prompt and the stealth icons are at
    /// times.
    /// </summary>
    static GameObject Child(string parent, string name) => Find(parent).transform.Find(name).gameObject;

    /// <summary>
    /// Passes when actual lies within tol of expected in either direction.
    /// </summary>
    static void Near(float expected, float actual, float tol = Tol) => Assert.InRange(actual, expected - tol, expected + tol);

    static void Near(Vector3 expected, Vector3 actual)
    {
        Near(expected.x, actual.x);
        Near(expected.y, actual.y);
        Near(expected.z, actual.z);
    }

    [Fact]
    public void WalkMovesFourMetresASecondSprintsFasterStaysGroundedAndBobs()
    {
        // 60 waits of forward input move 4 m, so walking covers 4 m per second. The camera leaves
        // its 1.6 m rest height while moving and settles back to within 1 mm after 60 idle waits.
        Run("axis Vertical 1 30");
        Assert.True(Mathf.Abs(Camera.localPosition.y - 1.6f) > 0.005f, "the camera bobs while walking");
        Run("axis Vertical 1 30");
        Near(new Vector3(0, 0, 4), Player.position);
        Assert.True(Get<CharacterController>("Player").isGrounded);

        Run("wait 60");
        Near(1.6f, Camera.localPosition.y, 0.001f);

        // Sprinting backward for 60 waits goes from z 4 to z -2, which is 6 m, against the 4 m
        // covered walking.
        Run("hold LeftShift+S 60");
        Near(new Vector3(0, 0, -2), Player.position);
        Assert.True(Get<CharacterController>("Player").isGrounded);
    }

    [Fact]
    public void MouseTurnsThePlayerAndPitchStopsAtTheLimit()
    {
        // One wait of Mouse X 45 turns the player to 90 degrees, so each axis unit is 2 degrees.
        Run("axis \"Mouse X\" 45 1");
        Near(90, Player.eulerAngles.y);

        // Pitch stops at 80 degrees either way: looking down ends at 80 and looking up at 280,
        // that is -80, with yaw unchanged.
        Run("axis \"Mouse Y\" -10 20");
        Near(80, Camera.localRotation.eulerAngles.x);
        Run("axis \"Mouse Y\" 10 20");
        Near(280, Camera.localRotation.eulerAngles.x);
        Near(90, Player.eulerAngles.y);
    }

    [Fact]
    public void PointerMarksTheLockerWithinReachOnly()
    {
        var crosshair = Get<Image>("Crosshair");
        var prompt = Child("Canvas/HUD", "Prompt");
        Assert.Equal(Color.white, crosshair.color);
        Assert.False(prompt.activeSelf);

        // Turning to -90 aims at the locker within reach, which turns the crosshair green and
        // shows the hide prompt.
        Run("axis \"Mouse X\" -45 1");
        Assert.Equal(Color.green, crosshair.color);
        Assert.True(prompt.activeSelf);
        Assert.Equal("[E] Hide", prompt.GetComponent<TMP_Text>().text);

        // Backing off to 2.5 m from the locker's face puts it out of reach.
        Run("place Player 1 0 0", "wait 1");
        Assert.Equal(Color.white, crosshair.color);
        Assert.False(prompt.activeSelf);

        // At the origin facing the opposite way, nothing is marked.
        Run("place Player 0 0 0", "wait 1", "axis \"Mouse X\" 45 1");
        Assert.Equal(Color.white, crosshair.color);
        Assert.False(prompt.activeSelf);
    }

    [Fact]
    public void HidingInTheLockerCrouchesLimitsTheViewAndExitsForwardAndUp()
    {
        var controller = Get<FirstPersonController>("Player");
        var body = Get<CharacterController>("Player");
        GameObject visible = Child("StealthUI", "VisibleIcon"), hidden = Child("StealthUI", "HiddenIcon"), chased = Child("StealthUI", "ChasedIcon");

        // Pressing E with nothing aimed at leaves the player in place and not hiding.
        Run("key E");
        Assert.False(controller.IsHiding);
        Near(Vector3.zero, Player.position);
        Assert.DoesNotContain("Interacting with hiding spot", Log);

        Run("axis \"Mouse X\" -45 1", "key E");
        Assert.True(controller.IsHiding);
        Assert.Contains("Interacting with hiding spot: Locker", Log);
        Near(Find("HidePos").transform.position, Player.position);
        Near(90, Player.eulerAngles.y);
        Assert.False(visible.activeSelf);
        Assert.True(hidden.activeSelf);
        Assert.False(chased.activeSelf);

        // The crouch eases in: body height is between 0.7 and 1.9 after 5 waits and settles near
        // 0.6 after 60, with an x scale of 0.3.
        Run("wait 5");
        Assert.InRange(body.height, 0.7f, 1.9f);
        Run("wait 55");
        Near(0.6f, body.height, 0.02f);
        Near(0.3f, Player.localScale.x, 0.01f);

        // The view turns at most 60 degrees of yaw and 40 of pitch from the spot's facing.
        Run("axis \"Mouse X\" 45 2", "axis \"Mouse Y\" -10 10");
        // A 180-degree yaw request stops at 150, which is 60 past the spot's facing of 90; pitch
        // stops at 40.
        Near(150, Player.eulerAngles.y);
        Near(40, Camera.localRotation.eulerAngles.x);

        Run("key E");
        Assert.False(controller.IsHiding);
        var forward = Quaternion.Euler(0, 150, 0) * Vector3.forward;
        // Leaving places the player at (-2,0,0) plus one metre along the current 150-degree facing
        // and 0.25 m up, with height 2 and scale restored.
        Near(new Vector3(-2, 0, 0) + forward + Vector3.up * 0.25f, Player.position);
        Near(2f, body.height);
        Near(Vector3.one, Player.localScale);
        Assert.True(visible.activeSelf);
        Assert.False(hidden.activeSelf);
    }

    [Fact]
    public void MaskShowsHiddenObjectsPlaysItsSoundsAndLightsTheHudIcon()
    {
        var renderer = Get<Renderer>("HiddenObject");
        var icon = Get<Image>("MaskIcon");
        var shine = Child("MaskLayout", "MaskShine");
        // The hidden object's renderer stays off until Q toggles the mask; each toggle plays its
        // sound on the Player's source and swaps the HUD sprite and shine.
        Assert.False(renderer.enabled);
        Assert.Equal("MaskNormal", icon.sprite.name);
        Assert.False(shine.activeSelf);

        Run("key Q");
        Assert.True(renderer.enabled);
        Assert.Contains("[Audio] Player: PlayOneShot MaskOn volume 1.00", Log);
        Assert.Equal("MaskFill", icon.sprite.name);
        Assert.True(shine.activeSelf);

        Run("key Q");
        Assert.False(renderer.enabled);
        Assert.Contains("[Audio] Player: PlayOneShot MaskOff volume 1.00", Log);
        Assert.Equal("MaskNormal", icon.sprite.name);
        Assert.False(shine.activeSelf);
    }

    [Fact]
    public void InputReaderReadsActionsAndDeviceDetectorFollowsTheLastDevice()
    {
        var input = Get<InputReader>("Core");
        var device = Get<DeviceDetector>("Core");

        Run("hold W 10");
        // Diagonal movement is normalised: S+A gives about (-0.7071, -0.7071) instead of (-1, -1).
        Assert.Equal(new Vector2(0, 1), input.GetMovementInput());
        Run("hold S+A 1");
        Near(-0.7071f, input.GetMovementInput().x);
        Near(-0.7071f, input.GetMovementInput().y);
        Run("hold D 1");
        Assert.Equal(new Vector2(1, 0), input.GetMovementInput());

        // Interact reads true in the frame of the press and false again after one wait.
        Run("key E");
        Assert.True(input.GetInteractPressed());
        Assert.False(input.GetMaskTogglePressed());
        Run("wait 1");
        Assert.False(input.GetInteractPressed());
        Run("key Q");
        Assert.True(input.GetMaskTogglePressed());
        Run("key Escape");
        Assert.True(input.GetPausePressed());

        // The control scheme follows the device that sent the last input: a gamepad button
        // switches it to Gamepad, and E switches it back to Keyboard.
        Run("key Gamepad.buttonSouth");
        Assert.Equal(DeviceDetector.ControlScheme.Gamepad, device.CurrentControlScheme);
        Run("key E");
        Assert.Equal(DeviceDetector.ControlScheme.Keyboard, device.CurrentControlScheme);
    }
}
