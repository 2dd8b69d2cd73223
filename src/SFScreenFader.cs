/*
 * Fades a full-screen black overlay in and out through an Image colour and a CanvasGroup alpha,
 * and runs a callback when each fade's time is up. The first instance to run Start becomes the
 * shared one returned by GetInstance and survives scene loads; later ones remove themselves.
 * FadeOut ramps opacity from 0 to 1 and FadeIn from 1 to 0 with SFTimerManager animators. Each
 * ramp is paired with a timer of the same duration that fires the caller's action.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFScreenFader : MonoBehaviour
{
    private static SFScreenFader _instance = null;
    /// <summary>
    /// Null until an instance has run Start.
    /// </summary>
    public static SFScreenFader GetInstance()
    {
        return _instance;
    }

    public SFScreenFader()
    {
    }

    private Image _blackImage;
    private Text _loadingText;
    private CanvasGroup _canvasGroup;

    void Start()
    {
        if( _instance != null )
        {
            // Removes only this component; its GameObject stays.
            Destroy( this );
            return;
        }

        // Moved to the scene root first, since DontDestroyOnLoad acts on root objects.
        transform.SetParent( null );
        GameObject.DontDestroyOnLoad( gameObject );

        _instance = this;

        _canvasGroup = GetComponent<CanvasGroup>();

        _blackImage = GetComponent<Image>();
        _loadingText = GetComponentInChildren<Text>();
    }

    public void FadeOut( float duration, UnityEngine.Events.UnityAction fadeOutFinishedAction, bool showLoading = false )
    {
        if( _loadingText != null )
        {
            _loadingText.gameObject.SetActive( showLoading );
        }

        // The overlay is switched on before the ramp so the fade shows; after FadeOut it stays on
        // at full black.
        gameObject.SetActive( true );
        SFTimerManager.GetInstance().AddAnimator( 0.0f, 1.0f, duration, delegate (float val)
        {
            if( _blackImage != null )
            {
                _blackImage.color = new Color( 0.0f, 0.0f, 0.0f, val );
            }
            if( _canvasGroup != null )
            {
                _canvasGroup.alpha = val;
            }
        }, false, 0.0f, string.Empty, true );

        SFTimerManager.GetInstance().AddTimer( duration, fadeOutFinishedAction, true );
    }

    public void FadeIn( float duration, UnityEngine.Events.UnityAction fadeInFinishedAction )
    {
        gameObject.SetActive( true );
        if( _blackImage != null )
        {
            _blackImage.color = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
        }
        if( _canvasGroup != null )
        {
            _canvasGroup.alpha = 1.0f;
        }
        SFTimerManager.GetInstance().AddAnimator( 1.0f, 0.0f, duration, delegate (float val)
        {
            if( _blackImage != null )
            {
                _blackImage.color = new Color( 0.0f, 0.0f, 0.0f, val );
            }
            if( _canvasGroup != null )
            {
                _canvasGroup.alpha = val;
            }

            // Hides the overlay once the ramp value reaches exactly 0.
            if( val == 0.0f )
            {
                gameObject.SetActive( false );
            }
        }, false, 0.0f, string.Empty, true );

        SFTimerManager.GetInstance().AddTimer( duration, fadeInFinishedAction, true );
    }
}
