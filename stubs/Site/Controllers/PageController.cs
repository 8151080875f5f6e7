// The example site's page: renders the seeded start page, shows its image values and saves edits.
using System.Globalization;
using System.Text.Json;
using AdaptiveImages.Models;
using AdaptiveImages.TinyMce;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using Microsoft.AspNetCore.Mvc;
using Site.Models;

namespace Site.Controllers;

public class PageController : Controller
{
    private readonly IContentRepository _repository;

    public PageController(IContentRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// The start page in the language of the lang query parameter (see Program).
    /// </summary>
    [HttpGet("/")]
    public IActionResult Index()
    {
        var page = _repository.Get<StartPage>(SiteContent.StartPage);
        ViewBag.InlineImage = _repository.Get<TinyMceAdaptiveImage>(page.InlineImage);
        return View(page);
    }

    /// <summary>
    /// The image values of the start page as the property bag gives them, so with the master
    /// language's values where the CultureSpecificImage attribute says so.
    /// </summary>
    [HttpGet("/page/images")]
    public IActionResult Images()
    {
        var page = _repository.Get<StartPage>(SiteContent.StartPage);
        return Content($"{{\"hero\":{((AdaptiveImage)page["Hero"]).ToJson()},\"teaser\":{((SingleImage)page["Teaser"]).ToJson()}}}", "application/json");
    }

    /// <summary>
    /// Saves the start page with the image values posted as JSON, e.g. {"teaser": {...}}; an edit
    /// that breaks a rule answers 400 with the validation message.
    /// </summary>
    [HttpPost("/page/save")]
    public IActionResult Save([FromBody] JsonElement body)
    {
        var page = (StartPage)_repository.Get<StartPage>(SiteContent.StartPage).CreateWritableClone();
        if (body.TryGetProperty("hero", out var hero))
            page.Hero = hero.Deserialize<AdaptiveImage>();
        if (body.TryGetProperty("teaser", out var teaser))
            page.Teaser = teaser.Deserialize<SingleImage>();

        try
        {
            return Ok(new { saved = _repository.Save(page, SaveAction.Publish).ToString() });
        }
        catch (System.ComponentModel.DataAnnotations.ValidationException ex)
        {
            return BadRequest(new { error = ex.Message });
        }
    }
}
