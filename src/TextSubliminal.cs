/*
 * Briefly flashes a piece of text. Start hides it by zeroing the alpha of the child CanvasGroup or
 * the child TextMeshPro, depending on `RenderMode`. Appear scales it by a random factor and tweens
 * the alpha up to `MaxAlpha`. After fade-in plus stay, it tweens the alpha back to 0. Setting
 * `debugAppear` in the inspector triggers one flash and resets the flag.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TextSubliminal : Subliminal
{
    public enum Mode
    {
        Mode_GuiCanvas,
        Mode_3dMesh
    }

    public float MaxAlpha = 1f;

    public float FadeInTime = 0.1337f;

    public float FadeOutTime = 0.1337f;

    public float StayTime = 0.1337f;

    public float minScale = 1f;

    public float maxScale = 1f;

    public bool debugAppear;

    public Mode RenderMode;

    private Vector3 originalScale;

    private void Start()
    {
        DOTween.Init();
        // The scale is captured once, so each Appear scales from the original and repeated calls
        // do not compound.
        originalScale = transform.localScale;
        switch (RenderMode)
        {
        case Mode.Mode_GuiCanvas:
            gameObject.GetComponentInChildren<CanvasGroup>().alpha = 0f;
            break;
        case Mode.Mode_3dMesh:
            gameObject.GetComponentInChildren<TextMeshPro>().alpha = 0f;
            break;
        }
    }

    private void Update()
    {
        if (debugAppear)
        {
            debugAppear = false;
            Appear(FadeInTime, StayTime, FadeOutTime);
        }
    }

    public void Appear(float fadeIn, float stay, float fadeout)
    {
        // Each flash gets its own random scale between `minScale` and `maxScale`.
        float scale = Random.Range(minScale, maxScale);
        transform.localScale = originalScale * scale;
        // Negative times are clamped to zero.
        fadeIn = Mathf.Max(0f, fadeIn);
        stay = Mathf.Max(0f, stay);
        fadeout = Mathf.Max(0f, fadeout);
        switch (RenderMode)
        {
        case Mode.Mode_GuiCanvas:
        {
            CanvasGroup canvasGroup = gameObject.GetComponentInChildren<CanvasGroup>();
            DOTween.To(() => canvasGroup.alpha, delegate(float x)
            {
                canvasGroup.alpha = x;
            }, MaxAlpha, fadeIn);
            // Both tweens are created together, and the fade-out is held back by fade-in plus
            // stay. With 0.1, 0.2 and 0.1, the text is at full alpha at 0.1 s, starts fading at
            // 0.3 s and is gone at 0.4 s.
            DOTween.To(() => canvasGroup.alpha, delegate(float x)
            {
                canvasGroup.alpha = x;
            }, 0f, fadeout).SetDelay(stay + fadeIn);
            break;
        }
        case Mode.Mode_3dMesh:
        {
            TextMeshPro textmeshpro = gameObject.GetComponentInChildren<TextMeshPro>();
            DOTween.To(() => textmeshpro.alpha, delegate(float x)
            {
                textmeshpro.alpha = x;
            }, MaxAlpha, fadeIn);
            DOTween.To(() => textmeshpro.alpha, delegate(float x)
            {
                textmeshpro.alpha = x;
            }, 0f, fadeout).SetDelay(stay + fadeIn);
            break;
        }
        }
    }

    public void SetText(string lineText)
    {
        // In canvas mode the text is left unchanged.
        if (RenderMode == Mode.Mode_3dMesh)
        {
            gameObject.GetComponentInChildren<TextMeshPro>().text = lineText;
        }
    }

    /// <summary>
    /// Uses the inspector's fade-in, stay and fade-out times.
    /// </summary>
    public void Appear()
    {
        Appear(FadeInTime, StayTime, FadeOutTime);
    }
}
