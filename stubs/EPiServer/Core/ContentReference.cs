// Plain stand-in for the CMS API (not the real product): the reference to a content item (ID and version).
using System.Globalization;

namespace EPiServer.Core;

public class ContentReference : IEquatable<ContentReference>
{
    public static readonly ContentReference EmptyReference = new ContentReference(0);

    public ContentReference(int id) : this(id, 0)
    {
    }

    public ContentReference(int id, int workId)
    {
        ID = id;
        WorkID = workId;
    }

    public int ID { get; }

    public int WorkID { get; }

    public static bool IsNullOrEmpty(ContentReference contentLink) => contentLink is null || contentLink.ID <= 0;

    public ContentReference ToReferenceWithoutVersion() => new ContentReference(ID);

    /// <summary>Parses "5" or "5_12" (ID and version).</summary>
    public static bool TryParse(string value, out ContentReference result)
    {
        result = null;
        if (string.IsNullOrWhiteSpace(value))
            return false;
        var parts = value.Trim().Split('_');
        // Only "ID" or "ID_WorkID" parses here. The CMS's own ContentReference also accepts a
        // third, provider-name part, which this stub rejects because of the length check.
        if (parts.Length > 2 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var id))
            return false;
        var workId = 0;
        if (parts.Length == 2 && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out workId))
            return false;
        result = new ContentReference(id, workId);
        return true;
    }

    public bool Equals(ContentReference other) => other is not null && other.ID == ID && other.WorkID == WorkID;

    public override bool Equals(object obj) => Equals(obj as ContentReference);

    public override int GetHashCode() => HashCode.Combine(ID, WorkID);

    public static bool operator ==(ContentReference left, ContentReference right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(ContentReference left, ContentReference right) => !(left == right);

    public override string ToString() => WorkID > 0 ? $"{ID}_{WorkID}" : ID.ToString(CultureInfo.InvariantCulture);
}
