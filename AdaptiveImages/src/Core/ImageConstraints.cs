using System.Reflection;
using AdaptiveImages.Models;
using AdaptiveImages.Validation;

namespace AdaptiveImages.Core
{
    /// <summary>
    /// The default proportions and the size rule of one form factor of an image property.
    /// </summary>
    public class ImageConstraint
    {
        public FormFactor FormFactor { get; set; }

        public IProportions ProportionsConstraint { get; set; }

        public ISizeConstraint SizeConstraint { get; set; }
    }

    public class ImageConstraints : List<ImageConstraint>
    {
        public ImageConstraint Get(FormFactor formFactor) => this.FirstOrDefault(x => x.FormFactor.HasFlag(formFactor));
    }

    public static class ImageConstraintsExtensions
    {
        /// <summary>
        /// One constraint for each form factor of an adaptive image property, or a single one for
        /// all form factors of any other image property.
        /// </summary>
        public static ImageConstraints GetImageConstraints(this PropertyInfo property)
        {
            var proportions = property.GetCustomAttributes<ProportionsAttribute>(true).ToList();
            var sizes = property.GetCustomAttributes<SizeAttribute>(true).ToList();
            var formFactors = typeof(AdaptiveImage).IsAssignableFrom(property.PropertyType)
                ? new[] { FormFactor.Large, FormFactor.Medium, FormFactor.Small }
                : new[] { FormFactor.All };

            var constraints = new ImageConstraints();
            foreach (var formFactor in formFactors)
            {
                constraints.Add(new ImageConstraint
                {
                    FormFactor = formFactor,
                    ProportionsConstraint = ProportionsAttribute.ResolveDefault(proportions, formFactor),
                    SizeConstraint = sizes.FirstOrDefault(x => x.FormFactor.HasFlag(formFactor))
                });
            }
            return constraints;
        }
    }
}
