/*
 * Configures a collection editor whose list items carry image properties, switching it to the
 * adaptive-image collection widget when the addon is enabled. It finds the item type's public
 * instance properties typed exactly AdaptiveImage or SingleImage and passes their names to the
 * client as imageproperties. When metadata has an initial value, it also builds a constraints
 * object keyed by property name from each property's image constraints.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using AdaptiveImages.Configuration;
using AdaptiveImages.Core;
using AdaptiveImages.Models;
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.Framework.Blobs;
using EPiServer.Shell.ObjectEditing;

namespace AdaptiveImages.Shell
{
    public abstract class ImagePropertyListEditorDescriptor<TItemType> : CollectionEditorDescriptor<TItemType> where TItemType : class, new()
    {
        protected override void SetEditorConfiguration(ExtendedMetadata metadata)
        {
            base.SetEditorConfiguration(metadata);
            
            // With the addon disabled the base collection editor configuration is left as is.
            if (!AddonSettings.Enabled)
            {
                return;
            }

            var imageProperties = typeof(TItemType).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => x.PropertyType == typeof(AdaptiveImage) || x.PropertyType == typeof(SingleImage));
            var imagePropertyNames = imageProperties.Select(x => x.Name).ToArray();

            metadata.ClientEditingClass = "adaptiveimages/widget/editors/collectioneditor/AdaptiveImageCollectionEditor";
            metadata.CustomEditorSettings.Add("imageproperties", imagePropertyNames);

            // Constraints are sent only when the metadata carries an initial value; otherwise the
            // client gets just the property names.
            if (metadata.InitialValue != null && imageProperties != null)
            {
                var constraints = new ExpandoObject();
                foreach (var property in imageProperties)
                {
                    IDictionary<string, object> propertyConstraints = new ExpandoObject();
                    var constraintAttributes = property.GetImageConstraints();
                    // For a property P, constraints.P holds either flat proportions and size
                    // entries or one entry per form factor. Each form-factor entry holds
                    // proportions {x, y} and size {width, height}, with null where that constraint
                    // is absent.
                    foreach (var constraint in constraintAttributes)
                    {
                        // When the property type accepts a SingleImage, only the first constraint
                        // is used, written as flat proportions and size keys, and the loop stops.
                        if (property.PropertyType.IsAssignableFrom(typeof(SingleImage)))
                        {
                            if (constraint.ProportionsConstraint != null)
                            {
                                propertyConstraints.Add("proportions", new { x = constraint.ProportionsConstraint.X, y = constraint.ProportionsConstraint.Y });
                            }
                            if (constraint.SizeConstraint != null)
                            {
                                propertyConstraints.Add("size", new { width = constraint.SizeConstraint.MinimumWidth, height = constraint.SizeConstraint.MinimumHeight });
                            }

                            break;
                        }

                        // Other image properties are keyed by form factor name; the expando's
                        // dictionary Add throws if two constraints share a form factor.
                        var key = constraint.FormFactor.ToString();

                        if (key != null)
                        {
                            propertyConstraints.Add(
                                key,
                                new
                                {
                                    proportions = constraint.ProportionsConstraint != null
                                        ? new
                                        {
                                            x = constraint.ProportionsConstraint.X,
                                            y = constraint.ProportionsConstraint.Y
                                        }
                                        : null,
                                    size = constraint.SizeConstraint != null
                                        ? new
                                        {
                                            width = constraint.SizeConstraint.MinimumWidth,
                                            height = constraint.SizeConstraint.MinimumHeight
                                        }
                                        : null
                                });
                        }
                    }

                    // Each property gets an entry under its name, even when it has no constraints.
                    constraints.TryAdd(property.Name, propertyConstraints);
                }

                metadata.CustomEditorSettings.Add("constraints", constraints);
            }
        }
    }
}
