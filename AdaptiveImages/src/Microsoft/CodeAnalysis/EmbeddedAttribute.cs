/*
 * Declares an internal sealed attribute type with a parameterless constructor.
 */
namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : System.Attribute
	{
        public EmbeddedAttribute() { }
	}
}
