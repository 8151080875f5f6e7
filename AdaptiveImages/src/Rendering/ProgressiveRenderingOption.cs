/*
 * Three rendering modes; None equals zero, the enum's default value.
 */
namespace AdaptiveImages.Rendering
{
    public enum ProgressiveRenderingOption
    {
        None = 0,
        Standard = 1,
        Steep = 2
    }
}
