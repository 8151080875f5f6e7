/*
 * Lets the rich-text editor for XhtmlString properties accept dragged adaptive images. It appends
 * adaptiveimage to its allowed drag-and-drop types, and PlaceLast orders it after other
 * descriptors for that type.
 */
using System.Collections.Generic;
using System.Linq;
using AdaptiveImages.Configuration;
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace AdaptiveImages.Shell
{
    [EditorDescriptorRegistration(TargetType = typeof(XhtmlString), EditorDescriptorBehavior = EditorDescriptorBehavior.PlaceLast)]
    public class XhtmlStringEditorDescriptor : EditorDescriptor
    {
        public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<System.Attribute> attributes)
		{
			base.ModifyMetadata(metadata, attributes);

			if (!AddonSettings.Enabled)
			{
				return;
			}
			
			// Only an existing AllowedDndTypes entry is extended; a value that is not a string
			// array is replaced by an array holding just adaptiveimage.
			if (metadata.EditorConfiguration.ContainsKey("AllowedDndTypes"))
			{
				var allowedDndTypes = metadata.EditorConfiguration["AllowedDndTypes"] as string[];
				var allowedDndTypesConfig = allowedDndTypes?.ToList() ?? new List<string>();
				allowedDndTypesConfig.Add("adaptiveimage");
				metadata.EditorConfiguration["AllowedDndTypes"] = allowedDndTypesConfig.ToArray();
			}
		}
	}
}
