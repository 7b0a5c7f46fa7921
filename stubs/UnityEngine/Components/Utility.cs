// Stand-in for UnityEngine's JsonUtility, ColorUtility and UnityException (engine not available).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message = null) : base(message) { }
    }

    // Public fields by exact name (nested classes, lists, arrays, Vector3...); unknown names are skipped.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            IncludeFields = true,
            AllowTrailingCommas = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            // Public properties are filled too and bad JSON throws JsonException, where Unity
            // fills only serializable fields and throws ArgumentException.
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, Color> s_names = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", Color.red }, { "green", new Color(0f, 0.5f, 0f) }, { "lime", Color.green }, { "blue", Color.blue },
            { "white", Color.white }, { "black", Color.black }, { "yellow", Color.yellow }, { "grey", Color.gray },
            { "gray", Color.gray }, { "cyan", new Color(0f, 1f, 1f) }, { "magenta", new Color(1f, 0f, 1f) },
            { "orange", new Color(1f, 0.647f, 0f) }, { "clear", Color.clear },
        };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#') return s_names.TryGetValue(htmlString, out color);
            string hex = htmlString.Substring(1);
            uint v;
            if ((hex.Length != 3 && hex.Length != 4 && hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            bool shortForm = hex.Length <= 4;
            int bits = shortForm ? 4 : 8, n = hex.Length / (shortForm ? 1 : 2);
            float max = shortForm ? 15f : 255f;
            float[] c = { 0f, 0f, 0f, 1f };
            for (int i = 0; i < n; i++) c[i] = ((v >> ((n - 1 - i) * bits)) & (uint)max) / max;
            color = new Color(c[0], c[1], c[2], c[3]);
            return true;
        }
    }
}
