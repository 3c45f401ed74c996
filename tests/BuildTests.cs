/*
 * Checks core services against loaded scenes: the service locator's register, overwrite and
 * unregister cycle with its log messages, the menu service's history and Back handling, that the
 * game state manager reports only real state changes, and how the mask vision controller tracks
 * hidden objects. Each test inherits SceneTest and uses its Host, Log, Get, Find and Field
 * helpers. After Host.Load or Destroy, the tests call Host.Step before checking what the scene has
 * opened, registered or dropped.
 */
using System.Collections.Generic;
using Jam2026.Core.Management;
using Jam2026.Core.ServiceLocation;
using Jam2026.Core.UI;
using UnityEngine;
using Xunit;

public class BuildTests : SceneTest
{
    /// <summary>
    /// An empty service type lets the locator be exercised without any scene objects.
    /// </summary>
    class Service : IGameService { }

    [Fact]
    public void ServiceLocatorRegistersOverwritesWarnsAndUnregisters()
    {
        Service first = new Service(), second = new Service();
        ServiceLocator.Register(first);
        Assert.Same(first, ServiceLocator.Get<Service>());
        ServiceLocator.Register(second);
        // A second Register for the same type replaces the first and only logs this warning; it
        // does not throw.
        Assert.Contains("Warning: Service Service already registered. Overwriting.", Log);
        Assert.Same(second, ServiceLocator.Get<Service>());
        ServiceLocator.Unregister(second);
        // After Unregister, Get returns null and logs the error below; it does not throw.
        Assert.Null(ServiceLocator.Get<Service>());
        Assert.Contains("Error: Service Service not found in ServiceLocator.", Log);

        // The key is the type asked for at registration, not the object's own type.
        ServiceLocator.Register<IGameService>(first);
        Assert.Null(ServiceLocator.Get<Service>());
        Assert.Same(first, ServiceLocator.Get<IGameService>());
        // The locator is static, so this registration is removed to keep it from leaking into
        // other tests.
        ServiceLocator.Unregister<IGameService>(first);
    }

    [Fact]
    public void MenuControllerOpensInitialMenuPushesHistoryAndBackPopsIt()
    {
        Host.Load("School");
        Host.Step();
        var menus = ServiceLocator.Get<IMenuService>();
        var hud = Get<HUDMenu>("Canvas/HUD");
        // One step after loading, the HUD is already on screen as the initial menu.
        Assert.True(hud.gameObject.activeSelf);

        // Include also finds menus whose objects are inactive, as menus that are off screen are.
        var pause = Object.FindFirstObjectByType<PauseMenu>(FindObjectsInactive.Include);
        // Opening a menu hides the current one, here the HUD, and Back shows it again.
        menus.OpenMenu(pause);
        Assert.True(pause.gameObject.activeSelf);
        Assert.False(hud.gameObject.activeSelf);
        menus.Back();
        Assert.False(pause.gameObject.activeSelf);
        Assert.True(hud.gameObject.activeSelf);

        // Empty history: Back keeps the root on screen.
        menus.Back();
        Assert.True(hud.gameObject.activeSelf);

        // The win menu claims Back for itself and stays.
        var win = Object.FindFirstObjectByType<WinMenu>(FindObjectsInactive.Include);
        menus.OpenMenu(win);
        menus.Back();
        Assert.True(win.gameObject.activeSelf);
        Assert.False(hud.gameObject.activeSelf);
    }

    [Fact]
    public void GameStateManagerRaisesStateChangedOncePerRealChange()
    {
        Host.Load("MainMenu");
        var states = new List<GameState>();
        // The delegate is kept in a variable so that the same one is removed in finally; otherwise
        // the static event would keep calling it in later tests.
        System.Action<GameState> listener = states.Add;
        EventBus.OnStateChanged += listener;
        try
        {
            var manager = ServiceLocator.Get<GameStateManager>();
            manager.SetState(GameState.Paused);
            // Setting Paused again is no change, so two states are expected, not three.
            manager.SetState(GameState.Paused);
            manager.SetState(GameState.Roaming);
        }
        finally { EventBus.OnStateChanged -= listener; }
        Assert.Equal(new[] { GameState.Paused, GameState.Roaming }, states);
    }

    [Fact]
    public void HiddenObjectShowsWithTheMaskAndADestroyedOneIsDropped()
    {
        Host.Load("School");
        Host.Step();
        var hidden = Get<Renderer>("HiddenObject");
        Assert.False(hidden.enabled);
        MaskVisionController.Instance.SetMaskActive(true);
        Assert.True(hidden.enabled);
        MaskVisionController.Instance.SetMaskActive(false);
        Assert.False(hidden.enabled);

        Object.Destroy(hidden.gameObject);
        // The step lets the destroyed object go, so the next toggle finds an empty list and logs
        // no exception.
        Host.Step();
        MaskVisionController.Instance.SetMaskActive(true);
        // Field reads the controller's private list by name, so renaming that field breaks this
        // test.
        Assert.Empty(Field<List<HiddenObject>>(MaskVisionController.Instance, "registeredHiddenObjects"));
        Assert.DoesNotContain("Exception", Log);

        // One that appears while the mask is on starts shown.
        var late = new GameObject("Late");
        var renderer = late.AddComponent<MeshRenderer>();
        late.AddComponent<HiddenObject>();
        Host.Step();
        // The mask is still on from the toggle above, so the new object's renderer comes up
        // enabled.
        Assert.True(renderer.enabled);
        MaskVisionController.Instance.SetMaskActive(false);
        Assert.False(renderer.enabled);
    }
}
