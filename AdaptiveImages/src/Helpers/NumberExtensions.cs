/*
 * Compares two doubles within an inclusive absolute tolerance; the default of 0 requires exact
 * equality.
 */
namespace AdaptiveImages.Helpers;

internal static class NumberExtensions
{
    public static bool Equals(this double value, double comparedValue, double tolerance = 0) => Math.Abs(value - comparedValue) <= tolerance;
}
