/*
 * Covers the School scene's menus and scene-level services: the HUD countdown and the lose menu,
 * pausing, the music and sound triggers, the save file, popups, and the Core object that carries
 * services across scene loads. Most tests start School through LoadSchool, which deactivates the
 * Enemy object. They then drive the scene with Run commands and read the log, scene objects and
 * ServiceLocator registrations.
 */
using System.IO;
using System.Linq;
using Jam2026.Core.Audio;
using Jam2026.Core.Persistence;
using Jam2026.Core.ServiceLocation;
using Jam2026.Core.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MenusTests : SceneTest
{
    void LoadSchool()
    {
        Host.Load("School");
        // Deactivates the enemy and runs one wait before any assertion, so each test starts with
        // the enemy inactive.
        Run("send Enemy SetActive false", "wait 1");
    }

    [Fact]
    public void TimerCountsDownAndAtZeroStopsAndOpensTheLoseMenuOnce()
    {
        LoadSchool();
        var timer = Get<TextMeshProUGUI>("Canvas/HUD/TimerLayout/Timer");
        // The default clock reads 02:59:98, written as minutes, seconds and hundredths.
        Assert.Equal("02:59:98", timer.text);
        // Restarted at 1 second, the clock shows 00:00:50 after 30 waits, so 60 waits make one
        // second; 40 more waits reach zero.
        Run("send HUD SetupTimer 1", "wait 30");
        Assert.Equal("00:00:50", timer.text);
        Run("wait 40");
        Assert.Equal("00:00:00", timer.text);
        Assert.NotNull(Find("Canvas/LoseMenu"));
        // After zero the clock stays at 00:00:00 and the scream is logged once, so the lose menu
        // opens only once.
        Run("wait 60");
        Assert.Equal("00:00:00", timer.text);
        Assert.Equal(1, Count("PlayOneShot Scream"));
    }

    [Fact]
    public void LoseMenuScaresThenOffersTryAgainAndQuitAndHidingCancelsTheScare()
    {
        LoadSchool();
        var lose = Object.FindFirstObjectByType<LoseMenu>(FindObjectsInactive.Include);
        // Sending Back right after losing leaves the lose menu open: the scare model and display
        // are shown and the buttons stay hidden.
        Run("send GameManager Loose", "wait 1", "send Canvas Back");
        Assert.NotNull(Find("Canvas/LoseMenu/ScreamerModel"));
        Assert.NotNull(Find("Canvas/LoseMenu/ScreamerDisplay"));
        Assert.Null(Find("Canvas/LoseMenu/LoseButtons"));
        Assert.Contains("[Audio] SFX_Source: PlayOneShot Scream volume 1.00", Log);

        // Hidden during the scare: no buttons, no lose music.
        Run("wait 30", "send LoseMenu Hide", "wait 150");
        Assert.False(lose.gameObject.activeSelf);
        Assert.DoesNotContain("LoseMusic", Log);

        // Showing the menu again restarts the sequence: 151 waits later the scare is gone, the
        // buttons are up with TryAgain selected, and 31 more waits start LoseMusic.
        lose.Show();
        Run("wait 151");
        Assert.Null(Find("Canvas/LoseMenu/ScreamerModel"));
        Assert.NotNull(Find("Canvas/LoseMenu/LoseButtons"));
        Assert.Equal("TryAgain", EventSystem.current.currentSelectedGameObject.name);
        Run("wait 31");
        Assert.Contains("[Audio] Music_Source: Play LoseMusic", Log);

        // Try Again reloads School with a fresh timer, and the reloaded Canvas becomes the
        // registered IMenuService without any duplicate-registration message.
        Run("click TryAgain", "wait 1");
        Assert.Equal("School", SceneManager.GetActiveScene().name);
        Assert.Equal("02:59:98", Get<TextMeshProUGUI>("Canvas/HUD/TimerLayout/Timer").text);
        Assert.Same(Get<MenuController>("Canvas"), ServiceLocator.Get<IMenuService>());
        Assert.DoesNotContain("already registered", Log);

        // The reloaded scene has its own Enemy, so it is deactivated again before losing; LoseQuit
        // then loads MainMenu.
        Run("send Enemy SetActive false", "send GameManager Loose", "wait 151", "click LoseQuit");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapePausesAndStopsThePlayerResumeAndQuitRestoreTime()
    {
        LoadSchool();
        var player = Find("Player").transform;
        // Escape pauses the game: time scale 0, the cursor freed and visible, the HUD hidden;
        // mouse and walk axes then leave the player's rotation and position unchanged.
        Run("key Escape");
        Assert.NotNull(Find("Canvas/PauseMenu"));
        Assert.Null(Find("Canvas/HUD"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Run("axis \"Mouse X\" 5 10", "axis Vertical 1 10");
        Assert.Equal(Quaternion.identity, player.rotation);
        Assert.Equal(Vector3.zero, player.position);

        // Resume brings the HUD back, restores time scale 1 and locks the cursor again.
        Run("key Escape", "click Resume");
        Assert.NotNull(Find("Canvas/HUD"));
        Assert.Null(Find("Canvas/PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // Quitting from the pause menu loads MainMenu with the time scale back at 1.
        Run("key Escape", "click PauseQuit");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MusicTriggerPlaysOnEnableAndOnPlayerEntryAndWarnsWithoutAClip()
    {
        LoadSchool();
        // Loading School switches to SchoolTheme once; moving the player to z -6 triggers the
        // switch a second time.
        Assert.Contains("[Audio] Music_Source: Play SchoolTheme", Log);
        Assert.Equal(1, Count("Switching Music to: SchoolTheme"));
        Run("place Player 0 0 -6", "wait 1");
        Assert.Equal(2, Count("Switching Music to: SchoolTheme"));

        var music = Find("MusicTrigger");
        // Host.Set clears the private clip, and toggling the object reruns its enable step, which
        // then logs the missing-clip warning.
        Host.Set(music.GetComponent<MusicTrigger>(), "_soundtrackClip", null);
        music.SetActive(false);
        music.SetActive(true);
        Assert.Contains("Warning: MusicTrigger on MusicTrigger has no AudioClip assigned!", Log);
    }

    [Fact]
    public void SfxTriggerPlaysAtItsVolumeForThePlayerOnEnableAndOnCollisionWithDebounce()
    {
        LoadSchool();
        // The creak is logged at the trigger's own volume of 0.80.
        const string creak = "[Audio] SFX_Source: PlayOneShot Creak volume 0.80";
        // WrongPiece entering the trigger makes no creak, and the player entering, leaving and
        // re-entering within a few waits counts once, which shows the debounce.
        Run("wait 10", "place WrongPiece 1.5 1 3", "wait 1");
        Assert.Equal(0, Count(creak));
        Run("place Player 0 0 3", "wait 1", "place Player 0 0 0", "wait 1", "place Player 0 0 3", "wait 1");
        Assert.Equal(1, Count(creak));

        var sfx = Find("SFXTrigger");
        // With both flags set, re-enabling the trigger plays the creak (count 2). Once the
        // collider is made solid, WrongPiece's collision plays it again (count 3).
        Host.Set(sfx.GetComponent<SFXTrigger>(), "_playOnEnable", true);
        Host.Set(sfx.GetComponent<SFXTrigger>(), "_playOnCollisionEnter", true);
        Run("place Player 0 0 0", "place WrongPiece 10 1.5 5", "wait 10");
        sfx.SetActive(false);
        sfx.SetActive(true);
        Assert.Equal(2, Count(creak));

        sfx.GetComponent<BoxCollider>().isTrigger = false;
        Run("wait 10", "place WrongPiece 1.5 1 3", "wait 1");
        Assert.Equal(3, Count(creak));
    }

    [Fact]
    public void SaveWritesTheSceneNameAndLoadGivesItBackOrWarnsWithoutAFile()
    {
        LoadSchool();
        // Without savegame.json, LoadGame logs a warning followed by null.
        Run("send Core LoadGame");
        Assert.Contains("Warning: No save file found.\nnull", Log.Replace("\r", ""));

        Run("send Core SaveCurrentState");
        var path = Path.Combine(DataPath, "savegame.json");
        // The file on disk is JSON with a space after each colon, while the loaded data is logged
        // in compact form.
        Assert.Contains("\"LastSceneName\": \"School\"", File.ReadAllText(path));
        ClearLog();
        Run("send Core LoadGame");
        Assert.Contains("\"LastSceneName\":\"School\"", Log);
        Assert.DoesNotContain("Warning", Log);
    }

    [Fact]
    public void ShowPopupLogsTheMessage()
    {
        LoadSchool();
        Run("send Core ShowPopup hello");
        Assert.Contains("POPUP: hello", Log);
    }

    [Fact]
    public void CoreSurvivesMainMenuToSchoolAndBackWithServicesRegisteredOnce()
    {
        Host.Load("MainMenu");
        var core = Find("Core");
        // After two round trips between the scenes, Core is the same object and the only root
        // named Core, it initialised once, and ServiceLocator still returns Core's own SaveSystem
        // and AudioManager.
        Run("wait 2", "scene School", "wait 2", "scene MainMenu", "wait 2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Same(core, Find("Core"));
        Assert.Single(Host.RootObjects(), go => go.name == "Core");
        Assert.Equal(1, Count("Core Services Initialized."));
        Assert.Same(core.GetComponent<SaveSystem>(), ServiceLocator.Get<SaveSystem>());
        Assert.Same(core.GetComponent<AudioManager>(), ServiceLocator.Get<IAudioService>());
        Assert.DoesNotContain("already registered", Log);
    }
}
