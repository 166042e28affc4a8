// Stand-in for Easy Save 3 (ES3), a paid asset-store library: each file is one JSON object of keys
// in the working folder, each value written with System.Text.Json, fields included.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES3
{
    private static readonly JsonSerializerOptions options = new() { IncludeFields = true, WriteIndented = true };

    public static void Save<T>(string key, T value, string filePath)
    {
        JsonObject file;
        try
        {
            file = JsonNode.Parse(File.ReadAllText(filePath)).AsObject();
        }
        catch
        {
            file = new JsonObject();
        }
        file[key] = JsonSerializer.SerializeToNode(value, options);
        File.WriteAllText(filePath, file.ToJsonString(options));
    }

    /// <summary>Throws where the file or the key is missing or unreadable.</summary>
    public static T Load<T>(string key, string filePath) =>
        JsonNode.Parse(File.ReadAllText(filePath))[key].Deserialize<T>(options) ?? throw new KeyNotFoundException(key);
}
