using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;

namespace SyveNo.Libraries;

public static class ObjectExtensions
{
    /// <summary>
    /// A deep copy made through JSON, so that edits to it leave the original alone; the original
    /// itself when it cannot be copied.
    /// </summary>
    public static T TryDeepClone<T>(this T obj)
    {
        try
        {
            return obj is null ? obj : JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(obj))!;
        }
        catch (Exception)
        {
            return obj;
        }
    }

#pragma warning disable BL0006
    /// <summary>
    /// The text that a fragment renders, without its markup.
    /// </summary>
    public static string GetTextContent(this RenderFragment fragment)
    {
        var builder = new RenderTreeBuilder();
        fragment(builder);
        var frames = builder.GetFrames();
        var text = new StringBuilder();
        for (int i = 0; i < frames.Count; i++)
        {
            var frame = frames.Array[i];
            if (frame.FrameType == RenderTreeFrameType.Text)
                text.Append(frame.TextContent);
            else if (frame.FrameType == RenderTreeFrameType.Markup)
                text.Append(System.Text.RegularExpressions.Regex.Replace(frame.MarkupContent, "<[^>]*>", ""));
        }
        return text.ToString();
    }
#pragma warning restore BL0006
}
