/*
 * Declares mutable pixel width and height, plus read-only proportions with a ratio.
 */
namespace AdaptiveImages.Core
{
    public interface IDimensions
    {
        int Width { get; set; }

        int Height { get; set; }
    }

    public interface IProportions
    {
        int X { get; }

        int Y { get; }

        double Ratio { get; }
    }
}
