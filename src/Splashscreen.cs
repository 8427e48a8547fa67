/*
 * Shows a splash screen. Start disables the gaze selector and fades the canvas group's alpha to 1
 * over 1 s. When that finishes, ContinueAfterCountDown runs. If `shouldGoToHub` is set, a
 * coroutine waits `TimeBeforeLoadingHub`, fades the canvas out over 1 s and transitions to the
 * "hub" scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Splashscreen : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup OverallCanvasGroup;

    [SerializeField]
    private float TimeBeforeLoadingHub = 1f;

    public bool shouldGoToHub = true;

    private Staredown GazerObject;

    private bool countdownCompleted;

    private void Start()
    {
        if (GazerObject == null)
        {
            GazerObject = FindObjectOfType<Staredown>();
        }
        if (GazerObject != null)
        {
            // Gaze selection is switched off for the splash so nothing on screen can be activated.
            GazerObject.SetActive(false);
        }
        DOTween.Init();
        DOTween.To(() => OverallCanvasGroup.alpha, delegate(float alpha)
        {
            OverallCanvasGroup.alpha = alpha;
        }, 1f, 1f).OnComplete(ContinueAfterCountDown);
    }

    /// <summary>
    /// This is public, so it can also be called from outside; the hub load happens only when
    /// `shouldGoToHub` is true.
    /// </summary>
    public void ContinueAfterCountDown()
    {
        if (shouldGoToHub)
        {
            StartCoroutine(StartLoadingHub());
        }
        countdownCompleted = true;
    }

    private IEnumerator StartLoadingHub()
    {
        // The wait starts only after the fade-in completes, so the splash stays fully visible for
        // this long.
        yield return new WaitForSeconds(TimeBeforeLoadingHub);
        DOTween.To(() => OverallCanvasGroup.alpha, delegate(float alpha)
        {
            OverallCanvasGroup.alpha = alpha;
        }, 0f, 1f).OnComplete(LoadHub);
    }

    private void LoadHub()
    {
        TorradorSceneManager.GetInstance().TransitionTo("hub");
    }
}
