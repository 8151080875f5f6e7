/*
 * Declares a read-only minimum width and height.
 */
namespace AdaptiveImages.Core
{
    public interface ISizeConstraint
    {
        int MinimumWidth { get; }

        int MinimumHeight { get; }
    }
}
