namespace AdaptiveImages.Core
{
    /// <summary>
    /// Width and height of an image in pixels, with the orientation and proportions they give.
    /// </summary>
    public class Dimensions : IDimensions
    {
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Square images count as landscape.
        /// </summary>
        public Orientation Orientation => Width >= Height ? Orientation.Landscape : Orientation.Portrait;

        public Proportions Proportions => new Proportions(Width, Height);
    }
}
