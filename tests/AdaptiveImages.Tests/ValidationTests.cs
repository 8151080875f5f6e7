/*
 * Calls RequiredImageAttribute directly and runs SingleImageValidator on a writable clone of the
 * site's start page, comparing the exact English messages. Check supplies the display name "Hero",
 * which the messages quote, and returns null when the value is valid. The fixture is used only to
 * load the start page.
 */
using System.ComponentModel.DataAnnotations;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;
using EPiServer;
using Site;
using Site.Models;
using Xunit;

namespace AdaptiveImages.Tests;

/// <summary>
/// The image rules, with the texts of the add-on's English resource.
/// </summary>
[Collection(SiteCollection.Name)]
public class ValidationTests(SiteFixture site)
{
    private static string Check(RequiredImageAttribute attribute, object value)
    {
        var context = new ValidationContext(new object()) { MemberName = "ToString", DisplayName = "Hero" };
        // GetValidationResult returns null on success, so a valid value gives null here.
        return attribute.GetValidationResult(value, context)?.ErrorMessage;
    }

    [Fact]
    public void RequiredImageChecksAllFormFactorsOrTheNamedOnesAndTheAltText()
    {
        var largeOnly = new AdaptiveImage { Large = SiteContent.Picture("Harbour") };
        var mediumOnly = new AdaptiveImage { Medium = SiteContent.Picture("Harbour") };

        // Without named form factors, every form factor is required, so a Large-only image fails;
        // naming only Large lets it pass.
        Assert.Equal("Required property: Hero", Check(new RequiredImageAttribute(), largeOnly));
        Assert.Null(Check(new RequiredImageAttribute(FormFactor.Large), largeOnly));
        // The message lists the missing named form factors, here Large and Small, because only
        // Medium is set.
        Assert.Equal("\"Hero\" requires images for: Large, Small", Check(new RequiredImageAttribute(FormFactor.Large | FormFactor.Small), mediumOnly));
        Assert.Equal("Alternate text is required for Hero.", Check(new RequiredImageAttribute { AlternateText = true }, SiteContent.Picture(null)));
        // Without AlternateText the missing alt text is not checked.
        Assert.Null(Check(new RequiredImageAttribute(), SiteContent.Picture(null)));
        // Naming a form factor for this single picture throws instead of returning a message.
        Assert.Throws<NotSupportedException>(() => Check(new RequiredImageAttribute(FormFactor.Small), SiteContent.Picture("Harbour")));
    }

    [Fact]
    public void TheSingleImageValidatorChecksSizeAndProportions()
    {
        // The writable clone lets the test change the teaser without touching the stored page.
        var page = (StartPage)((IContentLoader)site.Services.GetService(typeof(IContentLoader))).Get<StartPage>(SiteContent.StartPage).CreateWritableClone();
        page.Teaser.Width = 200;
        page.Teaser.Height = 200;
        page.Teaser.FocalPointX = null;

        var errors = new SingleImageValidator().Validate(page).Select(x => x.ErrorMessage).ToList();

        Assert.Contains("The image must be at least 300 pixels wide.", errors);
        Assert.Contains("The image must be at least 300 pixels tall.", errors);
        Assert.Contains("The image cannot be cropped to the proportions 1:1 at a size of at least 300x300 pixels.", errors);
        // Exactly these three errors are expected.
        Assert.Equal(3, errors.Count);

        page.Teaser = SiteContent.Picture("Boats", 0, 0, 800, 600);
        // This picture passes the size rules and fails only the 1:1 proportions rule.
        Assert.Equal(new[] { "The cropped image must have the proportions 1:1." }, new SingleImageValidator().Validate(page).Select(x => x.ErrorMessage));
    }
}
