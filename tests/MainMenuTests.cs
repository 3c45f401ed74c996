/*
 * Drives the MainMenu scene with scripted commands and checks the results: the panels slide in
 * while the clock is stopped, hovering highlights an entry and plays a sound, and the Scores,
 * Credits and New Game submenus open and close. It also covers the webcam capture that saves the
 * face and loads School, quitting from the console, music fades and mixer decibels, and reading
 * the saved face back from disk. Most tests load the scene through Host and advance it with Run
 * strings such as waits, clicks and hovers. They then inspect scene objects, the captured log and
 * files under DataPath. Many checks depend on how many waits pass, because menus only appear or
 * vanish after their transitions finish.
 */
using System;
using System.IO;
using System.Linq;
using Jam2026.Core.Player;
using Jam2026.Core.ServiceLocation;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : SceneTest
{
    /// <summary>
    /// Reads a panel's anchored UI position, which the slide checks compare with the resting
    /// offsets (-600,0), (600,0) and (0,400).
    /// </summary>
    static Vector2 Anchored(string name) => ((RectTransform)Find(name).transform).anchoredPosition;
    /// <summary>
    /// Finds a button's label by appending "Label" to the button name, so NewGame maps to
    /// NewGameLabel; yellow marks the highlighted entry and white the others.
    /// </summary>
    static Color LabelColor(string name) => Get<TextMeshProUGUI>(name + "Label").color;

    [Fact]
    public void PanelsSlideInEvenWithTimeStoppedAndNewGameIsHighlighted()
    {
        Host.Load("MainMenu");
        // Stopping the time scale before the first wait shows that the panel tween does not use
        // scaled time: after 40 waits the panels still reach their resting offsets.
        Time.timeScale = 0;
        Run("wait 1");
        // After one wait the panels are still off-screen, with the left panel beyond -1500, the
        // right beyond 1500 and the logo above 900.
        Assert.True(Anchored("LeftPanel").x < -1500);
        Assert.True(Anchored("RightPanel").x > 1500);
        Assert.True(Anchored("LogoPanel").y > 900);
        Run("wait 40");
        Assert.Equal(new Vector2(-600, 0), Anchored("LeftPanel"));
        Assert.Equal(new Vector2(600, 0), Anchored("RightPanel"));
        Assert.Equal(new Vector2(0, 400), Anchored("LogoPanel"));
        Assert.Equal(Color.yellow, LabelColor("NewGame"));
        Assert.Equal(Color.white, LabelColor("Scores"));
    }

    [Fact]
    public void HoverHighlightsScoresAndPlaysTheHoverSoundOnce()
    {
        Host.Load("MainMenu");
        Run("wait 40");
        // Clearing the log first makes the single hover entry counted below come from this hover
        // alone.
        ClearLog();
        Run("hover Scores");
        Assert.Equal(Color.yellow, LabelColor("Scores"));
        Assert.Equal(Color.white, LabelColor("NewGame"));
        Assert.Equal(1, Count("[Audio] SFX_Source: PlayOneShot Hover volume 1.00"));
    }

    [Fact]
    public void ScoresOpensAfterTheMenuSlidesOutAndBackReturns()
    {
        Host.Load("MainMenu");
        Run("wait 40", "click Scores");
        // Right after the click both menus exist, because the main menu is still sliding out;
        // MainMenu is gone only after 40 more waits.
        Assert.NotNull(Find("ScoreMenu"));
        Assert.NotNull(Find("MainMenu"));
        Run("wait 40");
        Assert.Null(Find("MainMenu"));
        Run("click ScoresBack", "wait 40");
        Assert.Null(Find("ScoreMenu"));
        Assert.Equal(new Vector2(-600, 0), Anchored("LeftPanel"));
    }

    [Fact]
    public void CreditsScrollPauseOnManualScrollShakeAtTheEndAndStopOnBack()
    {
        Host.Load("MainMenu");
        Run("wait 40", "click Credits", "wait 60");
        var scroll = Get<ScrollRect>("CreditsScroll");
        // After 60 waits of automatic scrolling the list sits near 0.95, which sets the reference
        // rate; the reopened list at the end must land in the same band, so it scrolls at one
        // speed and not faster.
        Assert.InRange(scroll.verticalNormalizedPosition, 0.945f, 0.955f);

        // Setting the position directly acts as a manual scroll; for 240 waits the list must hold
        // between 0.49 and 0.5, and 90 waits later it moves down again.
        Run("send CreditsScroll set_verticalNormalizedPosition 0.5", "wait 240");
        Assert.InRange(scroll.verticalNormalizedPosition, 0.49f, 0.5f);
        Run("wait 90");
        Assert.True(scroll.verticalNormalizedPosition < 0.49f);

        Run("wait 600");
        // After 600 more waits the list has reached the bottom and is clamped at exactly 0.
        Assert.Equal(0f, scroll.verticalNormalizedPosition);
        var end = Find("CreditsEnd").transform;
        Run("wait 15");
        // Samples the end marker's z rotation twice, three waits apart; a different value shows
        // the shake is running once the bottom is reached.
        float first = end.localRotation.eulerAngles.z;
        Run("wait 3");
        Assert.NotEqual(first, end.localRotation.eulerAngles.z);

        // Back mid-scroll: the hidden list stays put, and a reopened one scrolls at one speed.
        Run("click CreditsBack", "wait 40", "click Credits", "wait 60", "click CreditsBack");
        Assert.InRange(scroll.verticalNormalizedPosition, 0.945f, 0.955f);
        // Records the position after Back; 60 further waits must leave it unchanged, with the
        // credits menu gone and the main menu back.
        float left = scroll.verticalNormalizedPosition;
        Run("wait 60");
        Assert.Equal(left, scroll.verticalNormalizedPosition);
        Assert.Null(Find("CreditsMenu"));
        Assert.NotNull(Find("MainMenu"));
    }

    [Fact]
    public void NewGameZoomsShowsTheWebcamAndCaptureSavesTheFaceAndLoadsSchool()
    {
        // Without a webcam nothing shows and Capture saves nothing.
        Host.Load("MainMenu");
        // 110 waits cover the zoom into the webcam view; WEBCAM_IMAGE is not set yet, so the
        // display has no texture.
        Run("wait 40", "click NewGame", "wait 110");
        Assert.Null(Get<RawImage>("WebcamDisplay").texture);
        Run("click Capture");
        // With no camera feed, Capture still loads School but writes no player_face.png.
        Assert.False(File.Exists(Path.Combine(DataPath, "player_face.png")));
        Assert.Equal("School", SceneManager.GetActiveScene().name);

        // A 96x64 picture whose pixels carry their own coordinates.
        var picture = new Texture2D(96, 64);
        // Each pixel's red channel holds its x (i % 96) and its green channel its y (i / 96), both
        // divided by 255, so the crop offset can be read from the captured face; for example,
        // index 100 gives x 4 and y 1.
        picture.SetPixels(Enumerable.Range(0, 96 * 64).Select(i => new Color(i % 96 / 255f, i / 96 / 255f, 0)).ToArray());
        var image = Path.Combine(DataPath, "webcam.png");
        File.WriteAllBytes(image, picture.EncodeToPNG());
        Environment.SetEnvironmentVariable("WEBCAM_IMAGE", image);

        // 54 waits stop partway through the zoom, with the camera z between -11.9 and -9.6 and no
        // snap panel yet; 56 more finish at z -9.5 with near clip 0.67.
        Run("scene MainMenu", "wait 40", "click NewGame", "wait 54");
        var camera = Get<Camera>("MenuCamera");
        Assert.InRange(camera.transform.position.z, -11.9f, -9.6f);
        Assert.Null(Find("SnapPanel"));
        Run("wait 56");
        Assert.Equal(-9.5f, camera.transform.position.z, 3);
        Assert.Equal(0.67f, camera.nearClipPlane, 3);
        var display = Get<RawImage>("WebcamDisplay");
        Assert.Equal(96, display.texture.width);
        Assert.Equal(Color.yellow, LabelColor("Capture"));

        // Scrolling scales the display: one step gives 1.5 and ten steps stop at 3. The x scale
        // stays negative, which mirrors the image, and reopening the menu resets it to 1.
        Run("scroll 1");
        Assert.Equal(new Vector3(-1.5f, 1.5f, 1.5f), display.transform.localScale);
        Run("scroll 10");
        Assert.Equal(new Vector3(-3, 3, 3), display.transform.localScale);

        // A second Back while the camera returns waits for it.
        Run("click NewGameBack", "wait 54", "click NewGameBack");
        // The second Back arrives while the camera is returning, so the camera is still between
        // -11.9 and -9.6 and MainMenu has not come back; after 60 waits the camera rests at -12
        // and MainMenu is back.
        Assert.InRange(camera.transform.position.z, -11.9f, -9.6f);
        Assert.Null(Find("MainMenu"));
        Run("wait 60");
        Assert.Equal(-12f, camera.transform.position.z, 3);
        Assert.NotNull(Find("MainMenu"));
        Assert.Null(Find("NewGameMenu"));

        Run("click NewGame", "wait 110");
        Assert.Equal(new Vector3(-1, 1, 1), display.transform.localScale);
        var character = Get<Renderer>("Character");
        var webcam = (WebCamTexture)display.texture;
        Run("click Capture");
        // The captured face is read from the second material slot of the Character renderer.
        var face = (Texture2D)character.sharedMaterials[1].mainTexture;
        Assert.Equal(64, face.width);
        // The 64-wide face is a square cut from the 96x64 picture. Pixel (0,0) carries x 16, y 0
        // and pixel (63,63) carries x 79, y 63, so the crop starts at (96-64)/2 = 16 and keeps the
        // middle 64 columns.
        Assert.Equal(new Color(16 / 255f, 0, 0), face.GetPixel(0, 0));
        Assert.Equal(new Color(79 / 255f, 63 / 255f, 0), face.GetPixel(63, 63));
        // The same texture object is set on the FaceMat resource, and the PNG written to
        // player_face.png holds identical pixels.
        Assert.Same(face, Resources.Load<Material>("FaceMat").mainTexture);
        var saved = new Texture2D(2, 2);
        saved.LoadImage(File.ReadAllBytes(Path.Combine(DataPath, "player_face.png")));
        Assert.Equal(face.GetPixels(), saved.GetPixels());
        // Capture also stops the webcam feed before School becomes the active scene.
        Assert.False(webcam.isPlaying);
        Assert.Equal("School", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Replaces console input so that Program.Main reads a scripted session: wait, click Quit,
        // then show. The original reader is restored even if Main throws.
        var stdin = Console.In;
        Console.SetIn(new StringReader("wait 40\nclick Quit\nshow\n"));
        try { Program.Main(new string[0]); }
        finally { Console.SetIn(stdin); }
        Assert.Contains("Core Services Initialized.", Log);
        Assert.DoesNotContain("scene MainMenu", Log);
    }

    [Fact]
    public void AudioManagerFadesMusicAndWritesDecibelsToTheMixer()
    {
        Host.Load("MainMenu");
        var audio = ServiceLocator.Get<IAudioService>();
        var music = Find("Core/Music_Source").GetComponent<AudioSource>();
        AudioClip a = AudioClip.Create("A", 1, 1, 1, false), b = AudioClip.Create("B", 1, 1, 1, false);

        // A new track starts at volume 0 and fades up: it is in mid-range after 30 waits and at
        // full volume after 61.
        audio.PlayMusic(a);
        Assert.Contains("[Audio] Music_Source: Play A volume 0.00", Log);
        Run("wait 30");
        Assert.InRange(music.volume, 0.1f, 0.9f);
        Run("wait 31");
        Assert.Equal(1f, music.volume);

        // Switching tracks first fades the old clip: after 20 waits A is still set at a lowered
        // volume, after 31 B has started at 0, and 31 more waits bring B to 1.
        audio.PlayMusic(b);
        Run("wait 20");
        Assert.Same(a, music.clip);
        Assert.True(music.volume < 1f);
        Run("wait 11");
        Assert.Same(b, music.clip);
        Assert.Contains("[Audio] Music_Source: Play B volume 0.00", Log);
        Run("wait 31");
        Assert.Equal(1f, music.volume);

        ClearLog();
        // Requesting the clip that is already playing only applies the loop flag: loop turns off
        // and nothing is logged.
        audio.PlayMusic(b, 1f, false);
        Assert.False(music.loop);
        Assert.Equal("", Log);

        // Asked for while a stop fades out, the same track and then another one play on.
        audio.StopMusic();
        Run("wait 30");
        audio.PlayMusic(b);
        Run("wait 61");
        Assert.True(music.isPlaying);
        Assert.Equal(1f, music.volume);
        audio.StopMusic();
        Run("wait 10");
        audio.PlayMusic(a);
        Run("wait 61");
        Assert.Same(a, music.clip);
        Assert.True(music.isPlaying);
        Assert.Equal(1f, music.volume);

        // A stop with no new request is still playing after 30 waits and has stopped by 61,
        // logging the stop at volume 0.
        audio.StopMusic();
        Run("wait 30");
        Assert.True(music.isPlaying);
        Run("wait 31");
        Assert.False(music.isPlaying);
        Assert.Contains("[Audio] Music_Source: Stop A volume 0.00", Log);

        // Reads the service's private _audioMixer so that its MusicVol and SFXVol parameters can
        // be checked.
        var mixer = Field<AudioMixer>(audio, "_audioMixer");
        audio.SetMusicVolume(1);
        audio.SetSFXVolume(0);
        Assert.True(mixer.GetFloat("MusicVol", out float musicDb));
        Assert.True(mixer.GetFloat("SFXVol", out float sfxDb));
        // A linear level of 1 maps to 0 dB, and 0 maps to the -80 dB floor.
        Assert.Equal(0f, musicDb, 3);
        Assert.Equal(-80f, sfxDb, 3);
    }

    [Fact]
    public void LoadTextureFromDiskGivesTheSavedFaceOrNothing()
    {
        Host.Load("MainMenu");
        // With no saved face, the call logs null exactly once.
        Run("send Core LoadTextureFromDisk");
        Assert.Equal(1, Count("null"));

        var face = new Texture2D(4, 2);
        // A 4x2 image with red values in steps of 30/255; after the PNG round trip,
        // LoadTextureFromDisk must log the size and return the same pixels.
        face.SetPixels(Enumerable.Range(0, 8).Select(i => new Color(i * 30 / 255f, 0, 1)).ToArray());
        File.WriteAllBytes(Path.Combine(DataPath, "player_face.png"), face.EncodeToPNG());
        Run("send Core LoadTextureFromDisk");
        Assert.Contains("(4x2)", Log);
        Assert.Equal(face.GetPixels(), ServiceLocator.Get<FacePhotoService>().LoadTextureFromDisk().GetPixels());
    }
}
