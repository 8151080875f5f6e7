/*
 * Checks how ProportionsAttribute.ResolveDefault and ResolveCurrent choose among presets for a
 * form factor, using three shared attributes.
 */
using AdaptiveImages.Core;
using AdaptiveImages.Validation;
using Xunit;

namespace AdaptiveImages.Tests;

public class ProportionsTests
{
    /// <summary>
    /// Applies only to Large and is not marked as the default.
    /// </summary>
    private static readonly ProportionsAttribute Wide = new(16, 9, FormFactor.Large);
    /// <summary>
    /// Applies to every form factor and is marked as the default by the fourth argument.
    /// </summary>
    private static readonly ProportionsAttribute Classic = new(4, 3, FormFactor.All, true);
    private static readonly ProportionsAttribute FreeForm = new(FormFactor.All, "Any");

    [Fact]
    public void TheDefaultIsTheMarkedPresetOfTheFormFactorElseACopyOfTheFirstMarkedDefault()
    {
        // Classic covers All, which includes Large, and it is marked, so that same instance is
        // returned.
        Assert.Same(Classic, ProportionsAttribute.ResolveDefault(new[] { Wide, Classic }, FormFactor.Large));

        // With no marked preset, a copy of the first match is flagged as the default, and Wide
        // itself stays unflagged.
        var onlyWide = ProportionsAttribute.ResolveDefault(new[] { Wide }, FormFactor.Large);
        Assert.True(onlyWide.IsDefault);
        Assert.False(Wide.IsDefault);
        Assert.Equal((16, 9), (onlyWide.X, onlyWide.Y));

        // Wide covers only Large, so Small finds no preset and gets null.
        Assert.Null(ProportionsAttribute.ResolveDefault(new[] { Wide }, FormFactor.Small));
        Assert.True(ProportionsAttribute.ResolveDefault(null, useFallback: true).IsFreeForm);
    }

    [Fact]
    public void TheCurrentPresetIsTheOneClosestToTheCropUnlessOnlyFreeFormFits()
    {
        var presets = new[] { Wide, Classic, FreeForm };

        // A 1600×900 crop is exactly 16:9, so Wide matches.
        Assert.Same(Wide, ProportionsAttribute.ResolveCurrent(presets, new CropSettings { Right = 1600, Bottom = 900 }, FormFactor.Large));
        // A square crop fits neither 1.78 nor 1.33, so free form wins when it is offered. Without
        // it, 1.33 is closer to 1.0 and Classic wins.
        Assert.Same(FreeForm, ProportionsAttribute.ResolveCurrent(presets, new CropSettings { Right = 1000, Bottom = 1000 }, FormFactor.Large));
        Assert.Same(Classic, ProportionsAttribute.ResolveCurrent(new[] { Wide, Classic }, new CropSettings { Right = 1000, Bottom = 1000 }, FormFactor.Large));
        // With no crop, the form factor's default is used. Wide does not cover Medium, so the
        // marked Classic is chosen.
        Assert.Same(Classic, ProportionsAttribute.ResolveCurrent(presets, null, FormFactor.Medium));
    }
}
