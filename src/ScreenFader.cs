/*
 * Fades a full-screen Image and a loading spinner's CanvasGroup with DOTween tweens. FadeOut
 * drives the image alpha to 1, covering the screen, and FadeIn drives it to 0. When a fade
 * completes, the callback passed to that fade is invoked. SetFaded sets the alpha immediately,
 * without a tween.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    private bool isFading;

    private Image Image;

    [SerializeField] private CanvasGroup LoadingSpinner;

    [SerializeField] private bool autoFade;

    [SerializeField] private float autoFadeTime;

    // Start is called before the first frame update
    private void Start()
    {
        // Set up before any tween is created; with autoFade, a fade-in starts right away.
        DOTween.Init();
        Image = GetComponent<Image>();

        if (autoFade)
        {
            FadeIn(autoFadeTime);
        }
    }

    /// <summary>
    /// Callback of the most recent fade; each new fade overwrites it.
    /// </summary>
    private Action onFadedAction;

    // A new fade stops the running one, whose completion would otherwise fire the new callback early.
    private Tween fadeTween;

    public void FadeOut(float fadeTime, System.Action onFaded = null)
    {
        onFadedAction = onFaded;
        fadeTween.Kill();
        // Tweens only the alpha of the Image colour, from its current value to 1 over fadeTime
        // seconds.
        fadeTween = DOTween.ToAlpha(() => Image.color, color => Image.color = color, 1, fadeTime).OnComplete(FireOnFaded);
    }

    public void FadeIn(float fadeTime, System.Action onFaded = null)
    {
        onFadedAction = onFaded;
        fadeTween.Kill();
        fadeTween = DOTween.ToAlpha(() => Image.color, color => Image.color = color, 0, fadeTime).OnComplete(FireOnFaded);
    }

    public void ShowLoadingSpinner()
    {
        // The spinner tweens run for 0.25 s and are not stored, so Show and Hide start independent
        // tweens.
        DOTween.To(
            () => LoadingSpinner.alpha,
            alpha => LoadingSpinner.alpha = alpha,
            1,
            .25f);
    }

    public void HideLoadingSpinner()
    {
        DOTween.To(
            () => LoadingSpinner.alpha,
            alpha => LoadingSpinner.alpha = alpha,
            0,
            .25f);
    }

    private void FireOnFaded()
    {
        // The field is cleared before the callback runs, so a callback that starts another fade
        // keeps the new fade's callback instead of wiping it.
        var fireAction = onFadedAction;
        onFadedAction = null;
        if (fireAction != null)
        {
            fireAction();
        }
    }

    public void SetFaded(bool fadeState)
    {
        var color = Image.color;
        // true makes the image opaque (faded out) and false makes it transparent.
        color.a = fadeState ? 1f : 0f;
        Image.color = color;
    }
}
