// The School scene, built in code as the editor would have saved it (see Scenes.cs).
using System.Collections.Generic;
using Jam2026.Core;
using Jam2026.Core.Audio;
using Jam2026.Core.Interactivity;
using Jam2026.Core.Interactivity.PuzzleSystem.Simon;
using Jam2026.Core.Player;
using Jam2026.Core.UI;
using Jam2026.Core.VisualEffects;
using PuzzleSystem;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void School()
    {
        Core();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The floor is 60×60 on layer 0 with its top face at y = 0 (centre -0.5, height 1).
        Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60), 0, Color.gray);

        // Player: walks, looks, hides, grabs pieces and wears the mask.
        var player = Obj("Player", Vector3.zero);
        player.tag = "Player";
        player.layer = PlayerLayer;
        var body = player.AddComponent<CharacterController>();
        // With CharacterController's default height of 2, a centre at y = 1 spans y 0 to 2 above
        // the player's origin.
        body.radius = 0.4f;
        body.center = new Vector3(0, 1, 0);
        // The camera is a child at eye height 1.6, so it moves and turns with the player.
        var cameraObj = Obj("PlayerCamera", new Vector3(0, 1.6f, 0), player.transform);
        cameraObj.tag = "MainCamera";
        cameraObj.AddComponent<Camera>();
        cameraObj.AddComponent<LowPolyEffect>();
        player.AddComponent<FirstPersonController>();
        // The mask 1 << 10 is 1024, which selects only the locker's layer.
        player.AddComponent<HidingInputHandler>().hidingLayer = 1 << HidingLayer;
        var pointer = player.AddComponent<InteractionPointer>();
        var grab = player.AddComponent<PuzzleInputHandler>();
        // The interactable and slot masks are 2048 and 4096.
        grab.interactableLayer = 1 << InteractableLayer;
        grab.slotLayer = 1 << SlotLayer;
        var mask = player.AddComponent<MaskVisionController>();
        // Q is also the keyboard binding of the Mask input action in Core.
        mask.maskToggleKey = KeyCode.Q;
        mask.maskActivateSound = Clip("MaskOn");
        mask.maskDeactivateSound = Clip("MaskOff");

        // Canvas: the HUD and the pause, win and lose menus.
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        var controller = canvas.AddComponent<MenuController>();
        var hover = Clip("Hover");

        var hud = Ui("HUD", canvas.transform);
        var hudMenu = hud.AddComponent<HUDMenu>();
        var timerLayout = Ui("TimerLayout", hud.transform, new Vector2(0, 480));
        Host.Set(hudMenu, "_timerLayout", timerLayout);
        Host.Set(hudMenu, "_timerText", Text<TextMeshProUGUI>("Timer", timerLayout.transform, ""));
        // The timer starts at 180 seconds (three minutes) and is set to start on its own.
        Host.Set(hudMenu, "_initialSeconds", 180f);
        Host.Set(hudMenu, "_runOnStart", true);
        var maskLayout = Ui("MaskLayout", hud.transform, new Vector2(-850, -450));
        Host.Set(hudMenu, "_maskLayout", maskLayout);
        Host.Set(hudMenu, "_maskImage", Ui("MaskIcon", maskLayout.transform).AddComponent<Image>());
        Host.Set(hudMenu, "_maskNormal", Icon("MaskNormal"));
        Host.Set(hudMenu, "_maskFill", Icon("MaskFill"));
        var shine = Ui("MaskShine", maskLayout.transform);
        shine.AddComponent<Image>();
        Host.Set(hudMenu, "_maskShine", shine);
        Host.Set(pointer, "_crosshairImage", Ui("Crosshair", hud.transform).AddComponent<Image>());
        Host.Set(pointer, "_interactionText", Text<TextMeshProUGUI>("Prompt", hud.transform, "", new Vector2(0, -60)));
        // The two bits combine to 1024 | 2048 = 3072. The int converts implicitly to LayerMask.
        Host.Set(pointer, "interactionLayer", (LayerMask)((1 << HidingLayer) | (1 << InteractableLayer)));
        var stealth = Ui("StealthUI", hud.transform, new Vector2(850, -450)).AddComponent<StealthUI>();
        foreach (var icon in new[] { "Visible", "Hidden", "Chased" })
        {
            var go = Ui(icon + "Icon", stealth.transform);
            go.AddComponent<Image>();
            // Field names are built from the icon word. For example, "Chased" gives "_chasedIcon",
            // and likewise "_visibleIcon" and "_hiddenIcon".
            Host.Set(stealth, "_" + icon.ToLowerInvariant() + "Icon", go);
        }

        var pause = Ui("PauseMenu", canvas.transform);
        var pauseMenu = pause.AddComponent<PauseMenu>();
        Host.Set(pauseMenu, "_resumeBtn", Button("Resume", pause.transform, "Resume", new Vector2(0, 40)));
        Host.Set(pauseMenu, "_quitBtn", Button("PauseQuit", pause.transform, "Quit", new Vector2(0, -40)));
        Host.Set(pauseMenu, "_hoverSound", hover);
        pause.SetActive(false);

        var win = Ui("WinMenu", canvas.transform);
        var winMenu = win.AddComponent<WinMenu>();
        Host.Set(winMenu, "_backBtn", Button("WinBack", win.transform, "Back to menu", new Vector2(0, -200)));
        Host.Set(winMenu, "_winSound", Clip("Fanfare"));
        Host.Set(winMenu, "_hoverSound", hover);
        win.SetActive(false);

        var lose = Ui("LoseMenu", canvas.transform);
        var loseMenu = lose.AddComponent<LoseMenu>();
        // The screamer model is a child of the lose menu, placed 100 units along local Z, with a
        // black material.
        var screamer = Obj("ScreamerModel", new Vector3(0, 0, 100), lose.transform);
        screamer.AddComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { Mat("ScreamerMat", Color.black) };
        Host.Set(loseMenu, "_enemyScreamerModel", screamer);
        Host.Set(loseMenu, "_screamerDisplay", Ui("ScreamerDisplay", lose.transform).AddComponent<RawImage>());
        var buttons = Ui("LoseButtons", lose.transform);
        Host.Set(loseMenu, "_buttonsLayout", buttons);
        Host.Set(loseMenu, "_tryAgainBtn", Button("TryAgain", buttons.transform, "Try again", new Vector2(0, 40)));
        Host.Set(loseMenu, "_quitBtn", Button("LoseQuit", buttons.transform, "Quit", new Vector2(0, -40)));
        Host.Set(loseMenu, "_screamSound", Clip("Scream"));
        Host.Set(loseMenu, "_bgMusicLose", Clip("LoseMusic"));
        Host.Set(loseMenu, "_hoverSound", hover);
        lose.SetActive(false);

        // The HUD holds references to both end menus, and the controller starts on the HUD.
        Host.Set(hudMenu, "_winMenu", winMenu);
        Host.Set(hudMenu, "_loseMenu", loseMenu);
        Host.Set(controller, "_initialMenu", hudMenu);

        // Level: a wall, a locker to hide in, an object only the mask shows.
        Box("Wall", new Vector3(0, 1.5f, 10), new Vector3(6, 3, 0.5f), ObstacleLayer, Color.gray);
        var locker = Box("Locker", new Vector3(-2, 1, 0), new Vector3(1, 2, 1), HidingLayer, Color.blue);
        // The locker is turned 90° about Y. The hiding anchor, at local (0,-1,0) under a box
        // centred at y = 1, sits on the floor.
        locker.transform.rotation = Quaternion.Euler(0, 90, 0);
        var spot = locker.AddComponent<HidingSpot>();
        Host.Set(spot, "promptMessage", "Hide");
        Host.Set(spot, "_hideAnchor", Obj("HidePos", new Vector3(0, -1, 0), locker.transform).transform);
        // The hidden object is on layer 0, so none of the player's interaction masks include it.
        Box("HiddenObject", new Vector3(2, 1, 3), new Vector3(0.5f, 0.5f, 0.5f), 0, Color.white).AddComponent<HiddenObject>();

        // Enemy: starts out of the player's sight, patrols the search area.
        var enemy = Obj("Enemy", new Vector3(20, 0, 25));
        enemy.tag = "Enemy";
        enemy.layer = EnemyLayer;
        // A 180° yaw makes the enemy face -Z, the general direction of the origin where the player
        // starts.
        enemy.transform.rotation = Quaternion.Euler(0, 180, 0);
        var catchBox = enemy.AddComponent<BoxCollider>();
        catchBox.isTrigger = true;
        catchBox.center = new Vector3(0, 1, 0);
        // The catch trigger is a 1×1×2 box over the enemy's feet to head, from y 0 to 2.
        catchBox.size = new Vector3(1, 2, 1);
        enemy.AddComponent<NavMeshAgent>();
        var cone = enemy.AddComponent<VisionCone>();
        // The player mask is 256 and the obstacle mask is 512.
        cone.playerLayer = 1 << PlayerLayer;
        cone.obstacleLayer = 1 << ObstacleLayer;
        enemy.AddComponent<SearchArea>();
        enemy.AddComponent<EnemyAI>();
        enemy.AddComponent<EnemyAnimationController>();

        var manager = Obj("GameManager", Vector3.zero).AddComponent<GameManager>();
        Host.Set(manager, "hudMenu", hudMenu);
        // Unlike hudMenu, the enemy field is set directly rather than through Host.Set.
        manager.enemy = enemy;

        // Statue: two slots that take the head and the arm, in either order.
        var statue = Obj("Statue", new Vector3(8.5f, 0, 9)).AddComponent<StatueController>();
        statue.slots = new List<PuzzleSlot> { Slot<PuzzleSlot>("StatueSlotA", new Vector3(8, 1.5f, 9)), Slot<PuzzleSlot>("StatueSlotB", new Vector3(9, 1.5f, 9)) };
        // WrongPiece's id "Tail" is not in this list.
        statue.requiredPieceIDs = new List<string> { "Head", "Arm" };
        // Each UnityEvent is created explicitly before listeners are added to it.
        statue.OnPuzzleComplete = new UnityEngine.Events.UnityEvent();
        // The statue and Simon both report to GameManager.OnPuzzleSolved. The shelf and keypad do
        // not.
        statue.OnPuzzleComplete.AddListener(manager.OnPuzzleSolved);
        Piece("HeadPiece", "Head", new Vector3(8, 1.5f, 5));
        Piece("ArmPiece", "Arm", new Vector3(9, 1.5f, 5));
        Piece("WrongPiece", "Tail", new Vector3(10, 1.5f, 5));

        // Shelf: one slot that takes only the book; once complete, it stops taking pieces.
        var shelf = Obj("Shelf", new Vector3(12, 0, 9)).AddComponent<PuzzleController>();
        // The book id is set both on the slot and as the controller's one-step sequence.
        var shelfSlot = Slot<CorrectSlot>("ShelfSlot", new Vector3(12, 1.5f, 9));
        shelfSlot.requiredPieceID = "Book";
        shelf.slots = new List<PuzzleSlot> { shelfSlot };
        shelf.correctSequence = new List<string> { "Book" };
        shelf.OnPuzzleComplete = new UnityEngine.Events.UnityEvent();
        // On completion the shelf calls TurnOffSnaping on its own slot.
        shelf.OnPuzzleComplete.AddListener(shelfSlot.TurnOffSnaping);
        Piece("BookPiece", "Book", new Vector3(12, 1.5f, 5));

        // Simon: three towers, a two-phase sequence, a starter to look at and press F.
        var simonObj = Obj("Simon", new Vector3(17.5f, 0, 9));
        var simon = simonObj.AddComponent<SimonPuzzleController>();
        // The phases are a data asset. Phase one lights towers 0 then 1 at normal speed. Phase two
        // lights 2, 0, 1 at double speed. The numbers are tower IDs, i.e. red 0, green 1, blue 2.
        var data = ScriptableObject.CreateInstance<SimonSequenceData>();
        data.name = "SimonLevel1";
        data.phases = new List<SimonSequenceData.PhaseData>
        {
            new SimonSequenceData.PhaseData { sequence = new List<int> { 0, 1 }, speedMultiplier = 1f },
            new SimonSequenceData.PhaseData { sequence = new List<int> { 2, 0, 1 }, speedMultiplier = 2f }
        };
        simon.levelData = data;
        simon.towers = new List<SimonTower>();
        var colors = new[] { Color.red, Color.green, Color.blue };
        for (int i = 0; i < 3; i++)
        {
            // Towers stand at x = 16, 17.5 and 19, each with its own gray material.
            var towerObj = Box("SimonTower" + i, new Vector3(16 + 1.5f * i, 1.5f, 9), new Vector3(0.8f, 3, 0.8f), InteractableLayer, Color.gray);
            // Emission starts black. The tower's own colour is kept separately in
            // activeEmissionColor.
            towerObj.GetComponent<MeshRenderer>().sharedMaterials[0].SetColor("_EmissionColor", Color.black);
            var tower = towerObj.AddComponent<SimonTower>();
            tower.towerID = i;
            tower.activeEmissionColor = colors[i];
            simon.towers.Add(tower);
        }
        // All four events are created, but only completion gets a listener.
        simon.OnSimonStart = new UnityEngine.Events.UnityEvent();
        simon.OnPhaseComplete = new UnityEngine.Events.UnityEvent();
        simon.OnPhaseFail = new UnityEngine.Events.UnityEvent();
        simon.OnPuzzleComplete = new UnityEngine.Events.UnityEvent();
        simon.OnPuzzleComplete.AddListener(manager.OnPuzzleSolved);
        simonObj.AddComponent<SimonInputHandler>().interactableLayer = 1 << InteractableLayer;
        var starter = Box("SimonStarter", new Vector3(14, 1.5f, 5), new Vector3(0.5f, 0.5f, 0.5f), InteractableLayer, Color.yellow).AddComponent<SimonPuzzleStarter>();
        starter.puzzleController = simon;
        starter.interactableLayer = 1 << InteractableLayer;
        // The starter's interaction event is left with no listeners.
        starter.OnInteraction = new UnityEngine.Events.UnityEvent();

        // Keypad: the numbers 3, 1, 2 in order.
        var keypad = Obj("Keypad", new Vector3(-5, 1.2f, 5)).AddComponent<OrderPuzzle>();
        // The keypad object has no collider or renderer. Only its sequence field is set.
        Host.Set(keypad, "correctSequence", new List<int> { 3, 1, 2 });

        // Audio zones: music on enable and on entry; a creak on the path ahead of the player.
        var music = Box("MusicTrigger", new Vector3(0, 1, -6), new Vector3(4, 2, 2), 0, Color.clear, true).AddComponent<MusicTrigger>();
        Host.Set(music, "_soundtrackClip", Clip("SchoolTheme"));
        Host.Set(music, "_onEnable", true);
        Host.Set(music, "_playOnTriggerEnter", true);
        var creak = Box("SFXTrigger", new Vector3(0, 1, 3), new Vector3(4, 2, 1), 0, Color.clear, true).AddComponent<SFXTrigger>();
        Host.Set(creak, "_sfxClip", Clip("Creak"));
        // The creak volume is 0.8.
        Host.Set(creak, "_volume", 0.8f);
        Host.Set(creak, "_playOnTriggerEnter", true);
    }

    /// <summary>
    /// A slot is a 0.5 cube trigger on SlotLayer, matching the player's slot mask.
    /// </summary>
    static T Slot<T>(string name, Vector3 position) where T : PuzzleSlot
    {
        var slot = Box(name, position, new Vector3(0.5f, 0.5f, 0.5f), SlotLayer, Color.white, true).AddComponent<T>();
        return slot;
    }

    static void Piece(string name, string id, Vector3 position)
    {
        // A piece is a solid 0.3 cube on InteractableLayer, so the grab handler's interactable
        // mask picks it up.
        var piece = Box(name, position, new Vector3(0.3f, 0.3f, 0.3f), InteractableLayer, new Color(0.6f, 0.5f, 0.4f)).AddComponent<PuzzlePiece>();
        piece.pieceID = id;
    }
}
