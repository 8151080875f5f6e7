/// <summary>
/// Capabilities an image provider may support
/// </summary>
public enum ImageProviderOptionCapability
{
    /// <summary>
    /// Values are powers of two so they can be combined as flags.
    /// </summary>
    None = 0,
    List = 2,
    Search = 4,
    Upload = 8,
    Delete = 16,
    Edit = 64
}
