/*
 * Obsolete abstract class that adds nothing to PropertyList<T>.
 */
using EPiServer.Core;
using System;

#nullable enable
namespace AdaptiveImages.Models.Properties;

[Obsolete("No longer required, please inherit directly from PropertyList<T>")]
public abstract class ImagePropertyList<T> : PropertyList<T> { }
