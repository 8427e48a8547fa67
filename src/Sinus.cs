/*
 * Generates stereo sine tones by overwriting the audio buffer on Unity's audio thread. In binaural
 * mode the left and right pitches sit half the binaural frequency below and above the base.
 * Isochronic mode multiplies the loudness by a sine at the binaural frequency. The phases are
 * fields, so the waves stay continuous across buffer calls.
 */
using System;
using UnityEngine;

public class Sinus : MonoBehaviour
{
    public bool useBinaureals = true;

    public bool useIsochronics;

    public double BaseFrequency = 440.0;

    public double BinauralFrequency = 20.0;

    public double gain = 0.05;

    /// <summary>
    /// The increments assume this fixed 48 kHz rate rather than reading the output rate.
    /// </summary>
    private double sampling_frequency = 48000.0;

    private double incrementIso;

    private double phaseIso;

    private double incrementLeft;

    private double phaseLeft;

    private double incrementRight;

    private double phaseRight;

    public float Intensity = 1f;

    private void OnAudioFilterRead(float[] data, int channels)
    {
        double leftFrequency = BaseFrequency;
        double rightFrequency = BaseFrequency;
        if (useBinaureals)
        {
            // Base 440 and binaural 20 give 430 Hz on the left and 450 Hz on the right, which
            // differ by 20 Hz.
            leftFrequency = BaseFrequency - BinauralFrequency / 2.0;
            rightFrequency = BaseFrequency + BinauralFrequency / 2.0;
        }
        // Only the upper bound is clamped, so the peak amplitude never exceeds 1.0.
        double maxAmplitude = gain * Intensity;
        if (maxAmplitude > 1.0)
        {
            maxAmplitude = 1.0;
        }
        double amplitude = maxAmplitude;
        // This is the phase advance in radians per sample. 440 Hz gives 2π·440/48000 ≈ 0.0576.
        incrementLeft = leftFrequency * 2.0 * Math.PI / sampling_frequency;
        incrementRight = rightFrequency * 2.0 * Math.PI / sampling_frequency;
        incrementIso = BinauralFrequency * 2.0 * Mathf.PI / sampling_frequency;
        // The loop steps one frame of `channels` samples at a time and writes only the first two
        // samples of each frame.
        for (int i = 0; i < data.Length; i += channels)
        {
            phaseLeft += incrementLeft;
            phaseRight += incrementRight;
            phaseIso += incrementIso;
            if (useIsochronics)
            {
                // The sine swings negative, so the amplitude runs between -max and +max and the
                // carrier flips sign every half cycle of the modulation.
                amplitude = maxAmplitude * Math.Sin(phaseIso);
            }
            data[i] = (float)(amplitude * Math.Sin(phaseLeft));
            data[i + 1] = (float)(amplitude * Math.Sin(phaseRight));
            // Taking 2π off keeps the phase from growing without end and keeps its overshoot.
            if (phaseLeft > Math.PI * 2.0)
            {
                phaseLeft -= Math.PI * 2.0;
            }
            if (phaseRight > Math.PI * 2.0)
            {
                phaseRight -= Math.PI * 2.0;
            }
        }
    }
}
