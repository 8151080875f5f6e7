// Plain stand-in for the CMS API (not the real product): reads and writes blocks as JSON objects.
using EPiServer.Core;
using EPiServer.DataAbstraction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EPiServer.Cms.Shell.Json.Internal;

/// <summary>
/// Reads a JSON object into a block: each JSON property sets the block property of that name
/// (ignoring case); JSON objects for nested block properties are read into the nested blocks.
/// Unknown names are skipped.
/// </summary>
public class BlockDataConverter : JsonConverter
{
    private readonly IContentTypeRepository<BlockType> _blockTypes;
    private readonly IBlockPropertyFactory _blockFactory;

    public BlockDataConverter(IContentTypeRepository<BlockType> blockTypes, IBlockPropertyFactory blockFactory)
    {
        _blockTypes = blockTypes;
        _blockFactory = blockFactory;
    }

    public override bool CanConvert(Type objectType) => typeof(BlockData).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.None)
            reader.Read();
        if (reader.TokenType == JsonToken.Null)
            return null;

        var block = existingValue as BlockData ?? CreateBlock(objectType);
        Populate(block, JObject.Load(reader), serializer);
        return block;
    }

    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

    private BlockData CreateBlock(Type blockType)
    {
        var contentType = _blockTypes.Load(blockType);
        return contentType != null
            ? _blockFactory.Create(contentType.GUID)
            : (BlockData)Activator.CreateInstance(blockType);
    }

    private void Populate(BlockData block, JObject json, JsonSerializer serializer)
    {
        foreach (var jsonProperty in json.Properties())
        {
            var property = block.Property.FirstOrDefault(p => string.Equals(p.Name, jsonProperty.Name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                continue;

            var info = property.PropertyInfo;
            var token = jsonProperty.Value;
            if (typeof(BlockData).IsAssignableFrom(info.PropertyType))
            {
                if (token is JObject nestedJson)
                {
                    var nested = info.GetValue(block) as BlockData ?? CreateBlock(info.PropertyType);
                    Populate(nested, nestedJson, serializer);
                    info.SetValue(block, nested);
                }
            }
            else if (token.Type == JTokenType.Null)
            {
                if (!info.PropertyType.IsValueType || Nullable.GetUnderlyingType(info.PropertyType) != null)
                    info.SetValue(block, null);
            }
            else
            {
                info.SetValue(block, token.ToObject(info.PropertyType, serializer));
            }
        }
    }
}
