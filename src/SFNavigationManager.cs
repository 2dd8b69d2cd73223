/*
 * Keeps a list of active navigation screens and sends input to one of them each frame. Screens add
 * and remove themselves through OnNavigationScreenEnabled and OnNavigationScreenDisabled, so the
 * list is in activation order and its last entry is the top screen. Update gives priority to a
 * Tutorial screen wherever it sits in the list; otherwise the top screen processes input.
 * Controller connect and disconnect events go only to the top screen. A screen that sits under an
 * SFGameControlsWindow supplies the window returned by GetControlsMenu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SFNavigationManager : SFSingleton<SFNavigationManager>
{
    [Header("Camera Zoom Configuration")]
    [SerializeField]
    public float MobileZoomOut = -45;

    [SerializeField]
    public float MobileZoomIn = -38;

    [SerializeField]
    public float MobileFocus = -28;

    [SerializeField]
    public float PcZoomOut = -45;

    [SerializeField]
    public float PcZoomIn = -38;

    [SerializeField]
    public float PcFocus = -28;

    /// <summary>
    /// Activation order; Update and the controller handler treat the last element as the top
    /// screen.
    /// </summary>
    List<SFNavigationScreen> navigationScreens = new List<SFNavigationScreen>();

    SFGameControlsWindow _controlsMenu;

    void Awake()
    {
        // The event is kept as permanent so this listener survives event clearing.
        SFEventDelegator.MarkAsPermanent(SFEventTypes.GameControllerConnectionStateChanged);
        SFEventDelegator.AddListener(SFEventTypes.GameControllerConnectionStateChanged, OnGameControllerConnectionStateChanged);
    }

    void OnGameControllerConnectionStateChanged()
    {
        if (navigationScreens.Count == 0)
        {
            //Nothing to do
            return;
        }

        SFInputDevice device = SFSingleton<SFInputManager>.Instance.GetInputDevice();
        bool controllerDetected = device != null && device.ControllerType != SFControllerType.None;
        navigationScreens[navigationScreens.Count - 1].OnGameControllerConnectionStateChanged(controllerDetected);
    }

    public void OnNavigationScreenEnabled(SFNavigationScreen navigationScreen)
    {
        navigationScreens.Add(navigationScreen);

        if (_controlsMenu == null)
        {
            // Filled only while empty, so the first registered screen under a controls window sets
            // the cache until it is cleared.
            _controlsMenu = navigationScreen.GetComponentInParent<SFGameControlsWindow>();
        }

        SFDebug.Log("Top navigation screen added : " + navigationScreen.name);
    }

    public void OnNavigationScreenDisabled(SFNavigationScreen navigationScreen)
    {
        navigationScreens.Remove(navigationScreen);

        SFGameControlsWindow findControlsMenu = navigationScreen.GetComponentInParent<SFGameControlsWindow>();
        // Disabling any screen inside a controls window clears the cache, even if that screen did
        // not fill it; the next such screen to register fills it again.
        if (findControlsMenu != null)
        {
            _controlsMenu = null;
        }

        SFDebug.Log("Top navigation screen removed : " + navigationScreen.name);
    }

    void Update()
    {

        if (navigationScreens.Count == 0)
        {
            return;
        }

        // A Tutorial screen takes all input even when other screens were registered after it.
        SFNavigationScreen tutorialNavigationScreen = navigationScreens.FirstOrDefault(x => x.Type == SFNavigationScreensType.Tutorial);

        if (tutorialNavigationScreen != null)
        {
            tutorialNavigationScreen.ProcessInput();
            return;
        }

        navigationScreens[navigationScreens.Count - 1].ProcessInput();
    }

    public SFGameControlsWindow GetControlsMenu()
    {
        return _controlsMenu;
    }
}
