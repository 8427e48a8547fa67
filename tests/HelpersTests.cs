/*
 * Checks small helpers: spelled-out session lengths, text-script lengths, streaming and data
 * paths, GetOrAddComponent and reticle hide flags. The theories call static methods directly,
 * while each fact first builds a Harness so Application paths and GameObjects exist, and disposes
 * it afterwards.
 */
using UltimateTerrainsEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelpersTests
{
    /// <summary>
    /// Fractions are dropped, zero parts are left out and a count of one is singular: 59.9 gives 59
    /// seconds, 7260 gives 2 hours and 1 minute with no seconds, and 0 gives an empty string.
    /// </summary>
    [Theory]
    [InlineData(0f, "")]
    [InlineData(1f, "1 second")]
    [InlineData(59.9f, "59 seconds")]
    [InlineData(135f, "2 minutes, 15 seconds")]
    [InlineData(7260f, "2 hours, 1 minute")]
    [InlineData(90061f, "1 day, 1 hour, 1 minute, 1 second")]
    public void LengthIsSpelledOutFromDaysToSeconds(float seconds, string expected)
    {
        Assert.Equal(expected, SessionUtils.getLengthFormatted(seconds));
    }

    /// <summary>
    /// Lines read start | duration | text, and blank lines are skipped, so the first case ends at
    /// 90 + 45 = 135. The last case is -1 because 14 starts before the line above ends at 10 + 5 =
    /// 15.
    /// </summary>
    [Theory]
    [InlineData("0 | 90 | a\r\n\r\n90 | 45 | b", 135f)]
    [InlineData("", -1f)]
    [InlineData("0 | 1 | a | b", -1f)]
    [InlineData("x | 1 | a", -1f)]
    [InlineData("0 | -1 | a", -1f)]
    [InlineData("0 | 1 |   ", -1f)]
    [InlineData("10 | 5 | a\n14 | 1 | b", -1f)]
    public void TextScriptLengthIsTheLastEndOrMinusOneForAnyFault(string script, float expected)
    {
        Assert.Equal(expected, SessionUtils.MeasureTextScript(script));
    }

    [Fact]
    public void PathsAndGetOrAddComponent()
    {
        using var h = new Harness();
        Assert.Equal("file://" + Application.streamingAssetsPath + "/intro.ogg", UnityUtility.GetStreamingPath("intro.ogg"));
        Assert.Equal(Application.dataPath + "/Resources", UnityUtility.GetDataPath("/Resources"));

        // GetOrAddComponent adds a component once and afterwards returns the one already there,
        // whether it is reached from the Image or from the Button.
        var image = Build.Ui("Icon", null).AddComponent<Image>();
        var button = image.GetOrAddComponent<Button>();
        Assert.Same(button, image.GetComponent<Button>());
        Assert.Same(button, image.GetOrAddComponent<Button>());
        Assert.Same(image, button.GetOrAddComponent<Image>());
    }

    private class MarkerReticle : Reticle
    {
        public override void Initialize() => hideFlags = ReticleHideFlags;
    }

    [Fact]
    public void ReticleIsHiddenAndNotSavedOnlyOutsidePlayMode()
    {
        using var h = new Harness();
        var reticle = Build.Go("Reticle").AddComponent<MarkerReticle>();
        reticle.Initialize();
        Assert.Equal(HideFlags.None, reticle.hideFlags);

        // Initialize gives HideAndDontSave only after Playing is turned off.
        EngineHost.Playing = false;
        reticle.Initialize();
        Assert.Equal(HideFlags.HideAndDontSave, reticle.hideFlags);
    }
}
