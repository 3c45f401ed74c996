// The two scenes the game names, built in code as the editor would have saved them: objects,
// components, serialized fields, event wiring and blank placeholder assets. No game logic.
using System;
using System.Collections.Generic;
using Jam2026.Core;
using Jam2026.Core.Audio;
using Jam2026.Core.Input;
using Jam2026.Core.Interactivity;
using Jam2026.Core.Interactivity.PuzzleSystem.Simon;
using Jam2026.Core.Management;
using Jam2026.Core.Persistence;
using Jam2026.Core.Player;
using Jam2026.Core.UI;
using Jam2026.Core.VisualEffects;
using PuzzleSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each number is used both as a GameObject.layer and, shifted as 1 &lt;&lt; n, as a bit in
    /// layer masks. For example, PlayerLayer 8 becomes mask 256.
    /// </summary>
    public const int PlayerLayer = 8, ObstacleLayer = 9, HidingLayer = 10, InteractableLayer = 11, SlotLayer = 12, EnemyLayer = 13;

    /// <summary>Registers the scenes, the layer names and the Resources assets.</summary>
    public static void Register()
    {
        // The scene-building methods are passed under the names used by Host.Load and the "scene"
        // command.
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("School", School);
        // These are keyed by the same numbers as the constants above.
        Host.LayerNames[PlayerLayer] = "Player";
        Host.LayerNames[ObstacleLayer] = "Obstacle";
        Host.LayerNames[HidingLayer] = "Hiding";
        Host.LayerNames[InteractableLayer] = "Interactable";
        Host.LayerNames[SlotLayer] = "Slot";
        Host.LayerNames[EnemyLayer] = "Enemy";
        // The outline materials use shaders looked up by name. Each is registered under a
        // Resources path rather than attached to an object.
        Host.RegisterResource("FaceMat", Mat("FaceMat", Color.white));
        Host.RegisterResource("Materials/PuzzleOutline", new Material(Shader.Find("Custom/PuzzleOutline")) { name = "PuzzleOutline" });
        Host.RegisterResource("Materials/SimonOutline", new Material(Shader.Find("Custom/SimonOutline")) { name = "SimonOutline" });
    }

    // --- Placeholder assets and object helpers ---

    static Material Mat(string name, Color color) => new Material(Shader.Find("Standard")) { name = name, color = color };
    // Clips are project assets: every scene load gets the same one for a name.
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// The first request for a name creates a clip of 44100 samples on one channel at 44100 Hz,
    /// i.e. one second. Later requests, including from another scene or a reload, get that same
    /// instance.
    /// </summary>
    static AudioClip Clip(string name) =>
        clips.TryGetValue(name, out var clip) ? clip : clips[name] = AudioClip.Create(name, 44100, 1, 44100, false);

    /// <summary>
    /// Unlike clips, every call makes a new 1×1 texture and a sprite covering it, with the pivot at
    /// the bottom-left corner.
    /// </summary>
    static Sprite Icon(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

    /// <summary>
    /// Passing false to SetParent keeps local values, so the position is local to the parent. For a
    /// root object that is also the world position.
    /// </summary>
    static GameObject Obj(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// The RectTransform is created with the object. The position defaults to the anchor point
    /// itself.
    /// </summary>
    static GameObject Ui(string name, Transform parent, Vector2 position = default)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).anchoredPosition = position;
        return go;
    }

    /// <summary>
    /// Each box gets its own new material named after it, so changing one box's material, as the
    /// Simon towers do, does not touch others.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 size, int layer, Color color, bool trigger = false, Transform parent = null)
    {
        var go = Obj(name, position, parent);
        go.layer = layer;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        // Assigning sharedMaterials installs the new material directly on the renderer.
        go.AddComponent<MeshRenderer>().sharedMaterials = new[] { Mat(name + "Mat", color) };
        return go;
    }

    static T Text<T>(string name, Transform parent, string text, Vector2 position = default) where T : TMP_Text
    {
        var t = Ui(name, parent, position).AddComponent<T>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// This returns the MainMenuButton, but the object also carries a Button. The "click" command
    /// finds that Button by the object's name, e.g. click NewGame. The background Image is the only
    /// entry in _imagesBG, and both icon arrays are empty.
    /// </summary>
    static MainMenuButton Button(string name, Transform parent, string label, Vector2 position)
    {
        var go = Ui(name, parent, position);
        var background = go.AddComponent<Image>();
        go.AddComponent<Button>();
        var b = go.AddComponent<MainMenuButton>();
        Host.Set(b, "_buttonText", Text<TextMeshProUGUI>(name + "Label", go.transform, label));
        Host.Set(b, "_icons", new Image[0]);
        Host.Set(b, "_imagesIcons", new Image[0]);
        Host.Set(b, "_imagesBG", new[] { background });
        return b;
    }

    // --- Core: the services every scene uses, built by whichever scene loads first ---

    static void Core()
    {
        // If an active object named Core is already found, nothing is built. Whichever scene loads
        // first creates the services, and later loads reuse them while they remain.
        if (GameObject.Find("Core") != null) return;
        var core = new GameObject("Core");
        core.AddComponent<CoreBootstrapper>();

        // Both groups point at the same mixer instance that the AudioManager receives.
        var mixer = new AudioMixer { name = "MainMixer" };
        var audio = core.AddComponent<AudioManager>();
        Host.Set(audio, "_audioMixer", mixer);
        Host.Set(audio, "_musicGroup", new AudioMixerGroup { name = "Music", audioMixer = mixer });
        Host.Set(audio, "_sfxGroup", new AudioMixerGroup { name = "SFX", audioMixer = mixer });

        core.AddComponent<SaveSystem>();
        core.AddComponent<GameStateManager>();
        core.AddComponent<PopupService>();
        core.AddComponent<PostProcessService>();
        core.AddComponent<FacePhotoService>();

        var input = core.AddComponent<InputReader>();
        var move = new InputAction("Move");
        // Move is a 2D composite fed by the W, A, S and D keys. Each of the other actions has one
        // keyboard and one gamepad binding.
        move.AddCompositeBinding("2DVector").With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
        input.moveAction = InputActionReference.Create(move);
        input.interactAction = InputActionReference.Create(new InputAction("Interact", "<Keyboard>/e").AddBinding("<Gamepad>/buttonSouth"));
        input.maskAction = InputActionReference.Create(new InputAction("Mask", "<Keyboard>/q").AddBinding("<Gamepad>/buttonNorth"));
        input.pauseAction = InputActionReference.Create(new InputAction("Pause", "<Keyboard>/escape").AddBinding("<Gamepad>/start"));

        core.AddComponent<DeviceDetector>();
    }

    // --- MainMenu ---

    static void MainMenu()
    {
        // Core is ensured first, then an EventSystem is created for this scene.
        Core();
        new GameObject("EventSystem").AddComponent<EventSystem>();

        var cameraObj = Obj("MenuCamera", new Vector3(0, 1.6f, -12f));
        // The MainCamera tag is what Camera.main looks for.
        cameraObj.tag = "MainCamera";
        var camera = cameraObj.AddComponent<Camera>();

        var character = Obj("Character", new Vector3(0, 0, -8f));
        var characterRenderer = character.AddComponent<SkinnedMeshRenderer>();
        // The character renderer has two material slots, body then face, and the same renderer is
        // handed to NewGameMenu.
        characterRenderer.sharedMaterials = new[] { Mat("CharacterBody", Color.white), Mat("CharacterFace", Color.white) };

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var controller = canvas.AddComponent<MainMenuController>();
        // One clip is shared by every menu's hover sound.
        var hover = Clip("Hover");

        // Main menu: three panels that slide in, four buttons.
        var main = Ui("MainMenu", canvas.transform);
        var mainMenu = main.AddComponent<MainMenu>();
        // The panels sit 600 units left and right of centre and 400 above it.
        var left = Ui("LeftPanel", main.transform, new Vector2(-600, 0));
        var right = Ui("RightPanel", main.transform, new Vector2(600, 0));
        var logo = Ui("LogoPanel", main.transform, new Vector2(0, 400));
        Host.Set(mainMenu, "_leftPanel", (RectTransform)left.transform);
        Host.Set(mainMenu, "_rightPanel", (RectTransform)right.transform);
        Host.Set(mainMenu, "_logoUpPanel", (RectTransform)logo.transform);
        Host.Set(mainMenu, "_newGameBtn", Button("NewGame", left.transform, "New Game", new Vector2(0, 120)));
        Host.Set(mainMenu, "_scoresBtn", Button("Scores", left.transform, "Scores", new Vector2(0, 40)));
        Host.Set(mainMenu, "_creditsBtn", Button("Credits", left.transform, "Credits", new Vector2(0, -40)));
        Host.Set(mainMenu, "_quitGameBtn", Button("Quit", left.transform, "Quit", new Vector2(0, -120)));
        Host.Set(mainMenu, "_hoverSound", hover);

        // New game: the camera moves up to the character; the webcam picture and the capture button.
        var newGame = Ui("NewGameMenu", canvas.transform);
        var newGameMenu = newGame.AddComponent<NewGameMenu>();
        var snap = Ui("SnapPanel", newGame.transform);
        var webcam = Ui("WebcamDisplay", snap.transform).AddComponent<RawImage>();
        // A negative X scale mirrors the webcam picture horizontally.
        webcam.transform.localScale = new Vector3(-1, 1, 1);
        Host.Set(newGameMenu, "_mainCamera", camera);
        Host.Set(newGameMenu, "_characterRenderer", characterRenderer);
        Host.Set(newGameMenu, "_snapPanel", snap);
        Host.Set(newGameMenu, "_webcamDisplay", webcam);
        Host.Set(newGameMenu, "_captureButton", Button("Capture", snap.transform, "Capture", new Vector2(0, -300)));
        Host.Set(newGameMenu, "_backButton", Button("NewGameBack", newGame.transform, "Back", new Vector2(-800, -450)));
        Host.Set(newGameMenu, "_hoverSound", hover);
        // Only the main menu panel starts active. New game, credits and scores are switched off
        // here.
        newGame.SetActive(false);

        // Credits: a list that scrolls by itself, an image at the end.
        var credits = Ui("CreditsMenu", canvas.transform);
        var creditsMenu = credits.AddComponent<CreditsMenu>();
        var scroll = Ui("CreditsScroll", credits.transform).AddComponent<ScrollRect>();
        var content = Ui("CreditsContent", scroll.transform);
        // The scroll rect and CreditsMenu are both given the same content transform.
        scroll.content = (RectTransform)content.transform;
        Text<TextMeshProUGUI>("CreditsText", content.transform, "Made for the 2026 game jam");
        var endImage = Ui("CreditsEnd", credits.transform, new Vector2(0, -200));
        endImage.AddComponent<Image>();
        Host.Set(creditsMenu, "_scrollRect", scroll);
        Host.Set(creditsMenu, "_content", (RectTransform)content.transform);
        Host.Set(creditsMenu, "_endImage", endImage);
        Host.Set(creditsMenu, "_backButton", Button("CreditsBack", credits.transform, "Back", new Vector2(-800, -450)));
        Host.Set(creditsMenu, "_hoverSound", hover);
        credits.SetActive(false);

        var scores = Ui("ScoreMenu", canvas.transform);
        var scoreMenu = scores.AddComponent<ScoreMenu>();
        Host.Set(scoreMenu, "_backButton", Button("ScoresBack", scores.transform, "Back", new Vector2(-800, -450)));
        Host.Set(scoreMenu, "_hoverSound", hover);
        scores.SetActive(false);

        // These cross-links are set last, after every submenu object exists.
        Host.Set(mainMenu, "_newMenu", newGameMenu);
        Host.Set(mainMenu, "_creditsMenu", creditsMenu);
        Host.Set(mainMenu, "_scoreMenu", scoreMenu);
        Host.Set(controller, "_initialMenu", mainMenu);
    }
}
