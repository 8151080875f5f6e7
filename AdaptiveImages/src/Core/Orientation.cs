namespace AdaptiveImages.Core
{
    /// <summary>
    /// Identifies an image's orientation as part of the aspect ratio
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Image is wider than it is tall, or where the width and height are equal
        /// </summary>
        Landscape = 1,
        /// <summary>
        /// Image is taller than it is wide
        /// </summary>
        Portrait = 2,
        /// <summary>
        /// Width and height are equal
        /// </summary>
        Square = 3
    }
}
