/*
 * Runs a set of overlay tutorials that register themselves in a shared static list and are looked
 * up by GameObject name. ShowTutorial checks the saved finished flag and the global switch, fades
 * out any other fully visible tutorial, then after a delay shows the target. Showing fades the
 * canvas in, records the tutorial in PlayerPrefs and may lock navigation focus. Hide fades out
 * and, once the fade reaches zero, releases focus, optionally deactivates the canvas and fires the
 * finished callback and end event. Hiding the last tutorial saves the finished flag that stops
 * later unforced ShowTutorial calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class SFTutorial : MonoBehaviour
{
    public Canvas UiCanvas;
    public CanvasGroup UiGroup;
    public Animator HandAnimator;
    public bool DismissOnTap;
    public bool DeactivateOnDismiss;

    public SFHandState HandState = SFHandState.Tap;
    public bool FadeOut = true;
    public UnityEvent TutorialStartAction;
    public UnityEvent TutorialEndAction;
    public bool IsLastTutorial;
    public Text ArrowText;

    /// <summary>
    /// Callback stored by ShowTutorial right before Show; Hide calls it with true when its fade
    /// ends.
    /// </summary>
    private UnityAction<bool> _onFinishedAction;
    /// <summary>
    /// Time of the last Show, used by Update to ignore taps during the first two seconds.
    /// </summary>
    private float _showStartTime = 0.0f;

    public SFNavigationScreen NavigationScreen;
    public int DefaultSelectedObjectIndex = 0;


    /// <summary>
    /// Registry shared by all instances; entries join in Start and leave in OnDestroy, so a
    /// tutorial cannot be found before its Start has run.
    /// </summary>
    static List<SFTutorial> _tutorials = new List<SFTutorial>();

    void Start()
    {
        // The canvas starts hidden; IsTutorialActive and ShowTutorial treat an active canvas as a
        // tutorial on screen.
        UiCanvas.gameObject.SetActive(false);
        _tutorials.Add(this);
    }

    void OnDestroy()
    {
        if (NavigationScreen != null)
            NavigationScreen.ReleaseFocus();
        _tutorials.Remove(this);
    }

    bool IsShown()
    {
        return false;
    }

    public void Show()
    {
        if (IsShown())
        {
            if (_onFinishedAction != null)
                _onFinishedAction(false);

            return;
        }

        if (ArrowText != null)
        {
            ArrowText.gameObject.SetActive(DismissOnTap);
        }

        HandAnimator.gameObject.SetActive(false);
        UiCanvas.gameObject.SetActive(true);

        SFTimerManager.GetInstance().AddAnimator(0.0f, 1.0f, 0.5f, (float v) =>
            {
                UiGroup.alpha = v;
            }, false, 0.0f, string.Empty, true, null);

        // Marks this tutorial as seen under its GameObject name, the same name GetTutorial matches
        // on.
        PlayerPrefs.SetInt(gameObject.name, 1);

        if (HandState.Equals(SFHandState.Tap))
            HandAnimator.SetInteger("handstate", 1);

        _showStartTime = Time.time;

        if (TutorialStartAction != null)
            TutorialStartAction.Invoke();

        if (NavigationScreen != null)
            NavigationScreen.LockFocus(DefaultSelectedObjectIndex);
    }

    public void Hide(bool deactivateCanvas = true)
    {
        if (this.IsLastTutorial)
        {
            // Persisted flag read by ShowTutorial; once it is 1, only forced calls show tutorials
            // again.
            PlayerPrefs.SetInt("tutorialfinished", 1);
            SFGooGlobals.ActivateTutorial = false;
        }

        // The fade always runs; FadeOut only decides whether the alpha follows it, so with FadeOut
        // off the canvas stays opaque until it is deactivated.
        SFTimerManager.GetInstance().AddAnimator(1.0f, 0.0f, 0.5f,
            (float v) =>
            {
                if (this.FadeOut)
                {
                    UiGroup.alpha = v;
                }

                // Closing work runs only when the animated value is exactly 0, so the focus
                // release, callback and end event wait for the fade to end.
                if (v == 0.0f)
                {
                    if (NavigationScreen != null)
                        NavigationScreen.ReleaseFocus();

                    if (deactivateCanvas)
                        UiCanvas.gameObject.SetActive(false);

                    if (_onFinishedAction != null)
                        _onFinishedAction(true);

                    if (TutorialEndAction != null)
                        TutorialEndAction.Invoke();
                }
            }, false, 0.0f, string.Empty, true, null);
    }

    public void OnClick(BaseEventData bdata)
    {
        PointerEventData pointerData = (PointerEventData)bdata;
        SFDebug.Log("data=" + pointerData.pointerCurrentRaycast.gameObject.name);
    }

    public void Update()
    {
        if (!this.DismissOnTap)
            return;

        if (!UiCanvas.gameObject.activeSelf)
            return;

        // Taps count only once the fade-in has reached full alpha and at least two seconds have
        // passed since Show.
        if (UiGroup.alpha < 1.0f)
            return;

        if (Time.time - _showStartTime < 2.0f)
            return;

        // Only a touch that begins this frame dismisses, so a held touch hides once.
        if ((Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
        || Input.GetMouseButtonDown(0))
            Hide(this.DeactivateOnDismiss);
    }

    static SFTutorial GetTutorial(string tutorialId)
    {
        // Matches by GameObject name; with duplicate names the earliest registered one wins.
        SFTutorial tutorial = _tutorials.FirstOrDefault(x => x.gameObject.name == tutorialId);

        if (tutorial == null)
        {
            SFDebug.LogError("Tutorial with tutorial id " + tutorialId + " was not found !!!! please check!");
            return null;
        }
        return tutorial;
    }

    static public void ShowTutorial(string tutorialId, UnityAction<bool> onFinishedAction = null, float delay = 0, bool force = false)
    {
        // force skips both the finished flag and the global switch, but not the name lookup.
        if (!force)
        {
            if (PlayerPrefs.GetInt("tutorialfinished", 0) == 1)
                return;

            if (!SFGooGlobals.ActivateTutorial)
                return;
        }

        SFTutorial tutorial = GetTutorial(tutorialId);

        if (tutorial == null)
        {
            if (onFinishedAction != null)
                onFinishedAction(false);
            return;
        }

        foreach(SFTutorial t in _tutorials)
        {
            if (t == tutorial)
                continue;

            // Other tutorials that are fully faded in are faded out without deactivating their
            // canvas; those still fading are handled by the pass after the delay.
            if (t.UiCanvas.gameObject.activeSelf && t.UiGroup.alpha == 1.0f)
                t.Hide(false);
        }

        SFTimerManager.GetInstance().AddTimer(delay, () =>
        {
            tutorial._onFinishedAction = onFinishedAction;
            tutorial.Show();
            
            // After the delay, any other tutorial canvas still active is switched off at once, so
            // only the shown one counts for IsTutorialActive.
            foreach (SFTutorial t in _tutorials)
            {
                if (t == tutorial)
                    continue;

                if (t.UiCanvas.gameObject.activeSelf)
                    t.UiCanvas.gameObject.SetActive(false);
            }
        }, true, string.Empty);
    }

    static public void HideTutorial(string tutorialId)
    {
        SFTutorial tutorial = GetTutorial(tutorialId);

        if (tutorial == null)
            return;

        tutorial.Hide();
    }

    static public bool IsTutorialActive()
    {
        foreach (SFTutorial tutorial in _tutorials)
        {
            if (tutorial.UiCanvas.gameObject.activeSelf)
                return true;
        }

        return false;
    }
}
