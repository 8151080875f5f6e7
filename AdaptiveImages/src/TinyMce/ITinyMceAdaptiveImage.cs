/*
 * Contract exposing a single read-only AdaptiveImage model instance.
 */
using AdaptiveImages.Models;

namespace AdaptiveImages.TinyMce
{
    public interface ITinyMceAdaptiveImage
    {
        AdaptiveImage AdaptiveImage { get; }
    }
}
