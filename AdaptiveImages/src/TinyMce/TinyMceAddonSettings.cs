namespace AdaptiveImages.TinyMce;

/// <summary>
/// Settings for the TinyMce add-on
/// </summary>
public class TinyMceAddonSettings : ITinyMceAddonSettings
{
    /// <summary>
    /// The name of the TinyMce AdaptiveImage plugin
    /// </summary>
    public static string PluginName = "TinyMceAdaptiveImagePlugin";

    /// <inheritdoc />
    public int? BlockContentTypeId { get; set; }

    /// <inheritdoc />
    public ImageConversionBehavior ImageConversionBehavior { get; set; }
}
