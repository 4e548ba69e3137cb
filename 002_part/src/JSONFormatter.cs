using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Lays JSON text out one value a line, nested levels indented by the given indent.
/// </summary>
public static class JSONFormatter
{
    /// <summary>
    /// The text laid out, or an empty string when it is not JSON.
    /// </summary>
    public static string format(string json, string indent)
    {
        try
        {
            JToken token = JToken.Parse(json);

            using (StringWriter string_writer = new StringWriter())
            using (JsonTextWriter writer = new JsonTextWriter(string_writer))
            {
                writer.Formatting = Formatting.Indented;
                writer.Indentation = indent.Length;
                writer.IndentChar = indent.Length > 0 ? indent[0] : ' ';
                token.WriteTo(writer);
                writer.Flush();
                return string_writer.ToString();
            }
        }
        catch (JsonException)
        {
            return string.Empty;
        }
    }
}
