namespace AdaptiveImages.Validation;

/// <summary>
/// Says which parts of an image property a language version keeps of its own; the rest comes from
/// the master language.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class CultureSpecificImageAttribute : Attribute
{
    public bool Images { get; set; }

    public bool AlternateText { get; set; }
}
