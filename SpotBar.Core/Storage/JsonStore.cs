namespace SpotBar.Core.Storage;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// JSON files in a <c>SpotBar</c> folder under the user's application-data folder.
/// </summary>
public static class JsonStore
{
    internal static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() },
    };

    private static string Folder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SpotBar");

    /// <returns>The stored value, or null when the file is absent.</returns>
    public static T? Load<T>(string fileName) where T : class
    {
        var path = Path.Combine(Folder, fileName);
        return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) : null;
    }

    public static void Save<T>(string fileName, T value)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, fileName), JsonSerializer.Serialize(value, Options));
    }

    public static void Delete(string fileName) => File.Delete(Path.Combine(Folder, fileName));
}
