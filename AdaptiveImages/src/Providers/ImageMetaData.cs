/*
 * A mutable set of asset metadata that implements IImageProviderAsset. It carries the same fields
 * as ImageProviderAsset, but every property is virtual so a subclass can override it.
 */
using System.Collections.Generic;

namespace AdaptiveImages.Providers
{
    public class ImageMetaData : IImageProviderAsset
    {
        public virtual string Id
        {
            get; set;
        }

        public virtual string Provider
        {
            get; set;
        }

        public virtual string Name
        {
            get; set;
        }

        public virtual string Description
        {
            get; set;
        }

        public virtual string Copyright
        {
            get; set;
        }
        
        /// <summary>
        /// Has no default, so it stays null unless assigned.
        /// </summary>
        public virtual IEnumerable<string> Keywords
        {
            get; set;
        }

        public virtual string Filename
        {
            get; set;
        }

        /// <summary>
        /// Width and Height are 0 until set.
        /// </summary>
        public virtual int Width
        {
            get; set;
        }

        public virtual int Height
        {
            get; set;
        }

        /// <summary>
        /// Held as a long, so sizes above the int range still fit.
        /// </summary>
        public virtual long Filesize
        {
            get; set;
        }

        public virtual string Thumbnail
        {
            get; set;
        }
    }
}
