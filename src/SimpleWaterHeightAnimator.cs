/*
 * Bobs this object up and down around its starting local height. DOTween animates the private
 * `currentHeight`, and Update copies it into the local y each frame. Each tween's completion
 * starts the next one toward the opposite peak, so the chain runs until the object is destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class SimpleWaterHeightAnimator : MonoBehaviour
{
    private float StartY;

    [SerializeField]
    private float HeightVariance;

    [SerializeField]
    private float WaveTime = 1f;

    private float currentHeight;

    private Tween waveTween;

    private void Start()
    {
        StartY = transform.localPosition.y;
        currentHeight = StartY;
        DOTween.Init();
        // This sets DOTween's global default ease, so tweens created afterward without their own
        // ease also use InOutSine.
        DOTween.defaultEaseType = Ease.InOutSine;
        // The first leg runs from rest to the lower peak, half the peak-to-peak distance, so it
        // takes half of `WaveTime`. With StartY 0, variance 2 and WaveTime 1, it goes to -1 in 0.5
        // s, then swings between ±1 taking 1 s per leg.
        float lowerPeak = StartY - HeightVariance / 2f;
        waveTween = DOTween.To(() => currentHeight, delegate(float x)
        {
            currentHeight = x;
        }, lowerPeak, WaveTime / 2f).OnComplete(OnOscillationPeak);
    }

    private void OnOscillationPeak()
    {
        float nextPeak;
        // The side of StartY the height ended on picks the next peak. A height exactly at StartY
        // heads upward.
        if (currentHeight > StartY)
        {
            nextPeak = StartY - HeightVariance / 2f;
        }
        else
        {
            nextPeak = StartY + HeightVariance / 2f;
        }
        // Storing the new tween lets OnDestroy kill whichever leg is running.
        waveTween = DOTween.To(() => currentHeight, delegate(float x)
        {
            currentHeight = x;
        }, nextPeak, WaveTime).OnComplete(OnOscillationPeak);
    }

    /// <summary>
    /// The chain of tweens ends with the object.
    /// </summary>
    private void OnDestroy()
    {
        waveTween.Kill();
    }

    private void Update()
    {
        Vector3 localPosition = transform.localPosition;
        localPosition = new Vector3(localPosition.x, currentHeight, localPosition.z);
        transform.localPosition = localPosition;
    }
}
