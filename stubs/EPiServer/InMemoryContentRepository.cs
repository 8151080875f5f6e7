// Plain stand-in for the CMS API (not the real product): the content repository, kept in memory.
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Globalization;
using EPiServer.Internal;
using EPiServer.ServiceLocation;
using EPiServer.Validation;

namespace EPiServer;

/// <summary>
/// Keeps one copy of each content item per language branch (no version history: a save replaces
/// the stored copy). Every read returns a writable copy, so callers never change what is stored.
/// Content that is not ILocalizable has one branch.
/// </summary>
public class InMemoryContentRepository : IContentRepository
{
    /// <summary>
    /// Stores entries by content ID, each holding branches keyed by language name (case ignored)
    /// plus the key of its master branch, with every read and write of the entries taken under one
    /// lock.
    /// </summary>
    private readonly object _lock = new();
    private readonly Dictionary<int, Entry> _entries = new();
    private readonly IContentTypeRepository _contentTypes;
    private int _lastId;

    public InMemoryContentRepository(IContentTypeRepository contentTypes)
    {
        _contentTypes = contentTypes;
    }

    /// <summary>The language of new content.</summary>
    public CultureInfo MasterLanguage { get; set; } = CultureInfo.GetCultureInfo("en");

    public T Get<T>(ContentReference contentLink) where T : IContentData =>
        Get<T>(contentLink, ContentLanguage.PreferredCulture);

    public T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData
    {
        var stored = Find(contentLink, language, masterOnly: false)
                     ?? throw new KeyNotFoundException($"Content with reference '{contentLink}' was not found");
        // The CMS hands out shared read-only instances that callers must clone before editing,
        // whereas this stub always returns a fresh writable clone.
        var copy = stored.CreateWritableClone();
        // A type mismatch throws InvalidCastException here, where the CMS throws its
        // TypeMismatchException.
        return copy is T content
            ? content
            : throw new InvalidCastException($"Content '{contentLink}' is of type {ContentModel.GetModelType(stored.GetType()).Name}, not {typeof(T).Name}");
    }

    public bool TryGet<T>(ContentReference contentLink, LoaderOptions settings, out T content) where T : IContentData
    {
        var masterOnly = settings?.OfType<LanguageLoaderOption>().Any(o => o.UseMasterLanguage) == true;
        var stored = Find(contentLink, ContentLanguage.PreferredCulture, masterOnly);
        if (stored?.CreateWritableClone() is T found)
        {
            content = found;
            return true;
        }

        content = default;
        return false;
    }

    public T GetDefault<T>(ContentReference parentLink) where T : IContentData
    {
        var contentType = _contentTypes.Load(typeof(T))
                          ?? throw new InvalidOperationException($"No content type is defined for {typeof(T).Name} (it needs a [ContentType] attribute)");
        return GetDefault<T>(parentLink, contentType.ID);
    }

    public T GetDefault<T>(ContentReference parentLink, int contentTypeID) where T : IContentData
    {
        var contentType = _contentTypes.Load(contentTypeID)
                          ?? throw new ArgumentException($"No content type with ID {contentTypeID}", nameof(contentTypeID));
        var data = typeof(IContent).IsAssignableFrom(contentType.ModelType)
            ? (ContentData)Activator.CreateInstance(contentType.ModelType)
            : ContentProxyFactory.Create(contentType.ModelType);
        if (data is not T content)
            throw new InvalidCastException($"Content type {contentType.Name} is not a {typeof(T).Name}");

        data.ContentGuidValue = Guid.NewGuid();
        data.ParentLinkValue = parentLink ?? ContentReference.EmptyReference;
        data.ContentTypeIdValue = contentType.ID;
        data.ContentLinkValue = ContentReference.EmptyReference;
        data.LanguageValue = MasterLanguage;
        data.MasterLanguageValue = MasterLanguage;
        data.StatusValue = VersionStatus.NotCreated;
        return content;
    }

    public ContentReference Save(IContent content, SaveAction action = SaveAction.Save)
    {
        if (content is not ContentData data)
            throw new ArgumentException("Only content deriving from ContentData can be saved", nameof(content));

        Validate(content);

        lock (_lock)
        {
            var localizable = content as ILocalizable;
            if (localizable != null)
            {
                localizable.MasterLanguage ??= localizable.Language ?? MasterLanguage;
                localizable.Language ??= localizable.MasterLanguage;
            }

            var key = BranchKey(content);
            Entry entry;
            if (ContentReference.IsNullOrEmpty(content.ContentLink))
            {
                entry = new Entry(key);
                _entries[++_lastId] = entry;
                content.ContentLink = new ContentReference(_lastId);
                if (content.ContentGuid == Guid.Empty)
                    content.ContentGuid = Guid.NewGuid();
            }
            else if (!_entries.TryGetValue(content.ContentLink.ID, out entry))
            {
                throw new KeyNotFoundException($"Content with reference '{content.ContentLink}' was not found");
            }

            // The CMS returns a reference to the saved version, but this stub returns a reference
            // with no version part.
            content.ContentLink = content.ContentLink.ToReferenceWithoutVersion();
            data.StatusValue = action == SaveAction.Publish ? VersionStatus.Published : VersionStatus.CheckedOut;
            entry.Branches[key] = (ContentData)data.CreateWritableClone();
            return content.ContentLink;
        }
    }

    public T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData
    {
        ArgumentNullException.ThrowIfNull(language);
        lock (_lock)
        {
            if (ContentReference.IsNullOrEmpty(contentLink) || !_entries.TryGetValue(contentLink.ID, out var entry))
                throw new KeyNotFoundException($"Content with reference '{contentLink}' was not found");
            if (entry.Branches.ContainsKey(language.Name))
                throw new InvalidOperationException($"Content '{contentLink.ID}' already has a '{language.Name}' branch");

            var branch = (ContentData)entry.Branches[entry.MasterKey].CreateWritableClone();
            if (branch is not ILocalizable)
                throw new NotSupportedException($"Content '{contentLink.ID}' has no language branches");
            branch.LanguageValue = language;
            branch.StatusValue = VersionStatus.NotCreated;
            return branch is T content
                ? content
                : throw new InvalidCastException($"Content '{contentLink}' is not a {typeof(T).Name}");
        }
    }

    /// <summary>The reference of the content with that GUID, or the empty reference.</summary>
    internal ContentReference FindContentReference(Guid contentGuid)
    {
        lock (_lock)
        {
            foreach (var (id, entry) in _entries)
            {
                if (entry.Branches.Values.Any(b => b.ContentGuidValue == contentGuid))
                    return new ContentReference(id);
            }

            return ContentReference.EmptyReference;
        }
    }

    /// <summary>Every stored branch of every item (the stored objects: read them, never change them).</summary>
    internal IReadOnlyList<ContentData> ListStoredBranches()
    {
        lock (_lock)
        {
            return _entries.OrderBy(e => e.Key).SelectMany(e => e.Value.Branches.Values).ToList();
        }
    }

    private ContentData Find(ContentReference contentLink, CultureInfo language, bool masterOnly)
    {
        if (ContentReference.IsNullOrEmpty(contentLink))
            return null;
        lock (_lock)
        {
            if (!_entries.TryGetValue(contentLink.ID, out var entry))
                return null;
            if (!masterOnly && language != null && entry.Branches.TryGetValue(language.Name, out var branch))
                return branch;
            return entry.Branches[entry.MasterKey];
        }
    }

    private static string BranchKey(IContent content) => content is ILocalizable localizable ? localizable.Language.Name : string.Empty;

    /// <summary>Runs the registered IValidate&lt;IContent&gt; and the DataAnnotations attributes; throws on errors.</summary>
    private static void Validate(IContent content)
    {
        var errors = new List<string>();
        var validators = (IEnumerable<IValidate<IContent>>)ServiceLocator.Current.GetService(typeof(IEnumerable<IValidate<IContent>>))
                         ?? Array.Empty<IValidate<IContent>>();
        foreach (var validator in validators)
        {
            errors.AddRange((validator.Validate(content) ?? Enumerable.Empty<ValidationError>())
                .Where(e => e.Severity == ValidationErrorSeverity.Error)
                .Select(e => e.ErrorMessage));
        }

        ValidateAttributes((ContentData)content, errors);

        if (errors.Count > 0)
            throw new ValidationException(string.Join(Environment.NewLine, errors));
    }

    /// <summary>The ValidationAttributes on each property (value read through the property bag), then nested blocks.</summary>
    private static void ValidateAttributes(ContentData data, List<string> errors)
    {
        foreach (var property in data.Property)
        {
            var attributes = Attribute.GetCustomAttributes(property.PropertyInfo, typeof(ValidationAttribute), true)
                .Cast<ValidationAttribute>().ToList();
            if (attributes.Count > 0)
            {
                var context = new ValidationContext(data)
                {
                    MemberName = property.Name,
                    DisplayName = property.PropertyInfo.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? property.Name,
                };
                var results = new List<ValidationResult>();
                if (!Validator.TryValidateValue(property.Value, context, results, attributes))
                    errors.AddRange(results.Select(r => r.ErrorMessage));
            }

            if (property.PropertyInfo.GetValue(data) is BlockData block)
                ValidateAttributes(block, errors);
        }
    }

    private sealed class Entry
    {
        public Entry(string masterKey)
        {
            MasterKey = masterKey;
        }

        public string MasterKey { get; }

        public Dictionary<string, ContentData> Branches { get; } = new(StringComparer.OrdinalIgnoreCase);
    }
}
