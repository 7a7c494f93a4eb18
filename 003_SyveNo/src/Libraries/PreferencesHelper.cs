/*
 * Reads and writes values as JSON text in MAUI Preferences under string keys. GetObj returns
 * default when the key is missing, empty or holds JSON that cannot be parsed.
 */
using System.Text.Json;

namespace SyveNo.Libraries
{
    /// <summary>
    /// Keeps objects in the device's preferences as JSON.
    /// </summary>
    public static class PreferencesHelper
    {
        public static T? GetObj<T>(string key)
        {
            string? json = Preferences.Default.Get<string?>(key, null);
            if (string.IsNullOrEmpty(json))
                return default;
            try
            {
                return JsonSerializer.Deserialize<T>(json);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        public static void SetObj<T>(string key, T value)
        {
            // A null value is removed rather than stored, so a later GetObj reads it back as
            // default.
            if (value is null)
                Preferences.Default.Remove(key);
            else
                Preferences.Default.Set(key, JsonSerializer.Serialize(value));
        }
    }
}
