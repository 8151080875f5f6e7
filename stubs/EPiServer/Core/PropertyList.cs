// Plain stand-in for the CMS API (not the real product): the base of list-of-items property types.
namespace EPiServer.Core;

/// <summary>Only a base type here: the add-on derives from it and calls nothing on it.</summary>
public abstract class PropertyList<T>
{
}
