/*
 * Registers the media widget client component in the CMS assets default group, sorted with order
 * -1 under the cms category.
 */
using EPiServer.Shell.ViewComposition;

namespace AdaptiveImages.Shell
{
	[Component]
	public class MediaWidgetComponent : ComponentDefinitionBase
	{
		public MediaWidgetComponent() : base("adaptiveimages/widget/mediawidget/MediaWidget")
		{
			SortOrder = -1;
			Categories = new[] { "cms" };
			LanguagePath = "/components/MediaWidget";
			PlugInAreas = new[] { "/episerver/cms/assets/defaultgroup" };
		}
	}
}
