/*
 * Shows a health fraction on a UI Image. SetHealth stores the maximum and shows a full bar.
 * UpdateHealth clamps the new value and tweens the fill from its currently displayed amount
 * through the shared SFTimerManager. ShowFraction writes each step's fill and colour. Until
 * SetHealth is called, the maximum is 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boss health bar: FillImage shows the health left, coloured from StartColor (full) to
/// EndColor (empty); changes animate over UpdateDuration seconds.
/// </summary>
public class SFHealthBar : MonoBehaviour
{
    public Image FillImage;
    public Color StartColor = Color.green;
    public Color EndColor = Color.red;
    public float UpdateDuration = 0.5f;

    private float _maxHealth = 1f;
    private float _health = 1f;

    public void SetHealth(float maxHealth)
    {
        // A maximum of zero or less is replaced by 1, so the divisions in UpdateHealth never
        // divide by zero.
        _maxHealth = maxHealth > 0f ? maxHealth : 1f;
        _health = _maxHealth;
        ShowFraction(1f);
    }

    public void UpdateHealth(float newHealth)
    {
        float from = FillImage != null ? FillImage.fillAmount : _health / _maxHealth;
        _health = Mathf.Clamp(newHealth, 0f, _maxHealth);
        float to = _health / _maxHealth;

        SFTimerManager timers = SFTimerManager.GetInstance();
        if (timers == null || UpdateDuration <= 0f)
        {
            ShowFraction(to);
            return;
        }

        // Stopping first keeps two tweens from writing the fill at once. Because every bar uses
        // the same name, this also stops other bars' tweens.
        timers.StopAnimator("SFHealthBar");
        timers.AddAnimator(from, to, UpdateDuration, ShowFraction, false, 0f, "SFHealthBar");
    }

    private void ShowFraction(float fraction)
    {
        if (FillImage == null)
        {
            return;
        }

        FillImage.fillAmount = fraction;
        // The arguments run from EndColor to StartColor, so a fraction of 0.5 gives the colour
        // halfway between them.
        FillImage.color = Color.Lerp(EndColor, StartColor, fraction);
    }
}
