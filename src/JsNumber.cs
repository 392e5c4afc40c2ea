/*
 * Wraps a double that is written as a plain JSON number, so 64-bit integers reach JavaScript only
 * when they fit its exact integer range. The implicit conversions from long and ulong enforce that
 * range, and JsNumberConverter reads and writes the bare Value.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ledger.Parser.Wasm;

[JsonConverter(typeof(JsNumberConverter))]
public readonly struct JsNumber
{
    /// <summary>
    /// This is 2^53 − 1, the largest integer a JavaScript number holds exactly. Beyond it,
    /// neighbouring integers share one double, so 2^53 + 1 would round to 2^53.
    /// </summary>
    private const long MAX_SAFE_INTEGER = 9007199254740991;
    private const long MIN_SAFE_INTEGER = -MAX_SAFE_INTEGER;

    public double Value { get; }

    public JsNumber(double value)
    {
        Value = value;
    }

    public static implicit operator JsNumber(ulong v)
    {
        // A ulong cannot be negative, so only the upper bound needs checking.
        if (v <= MAX_SAFE_INTEGER)
        {
            return new JsNumber(v);
        }
        else
        {
            throw new ArgumentOutOfRangeException($"{v} cannot be safely converted to JS");
        }
    }

    public static implicit operator JsNumber(long v)
    {
        if (MIN_SAFE_INTEGER <= v && v <= MAX_SAFE_INTEGER)
        {
            return new JsNumber(v);
        }
        else
        {
            throw new ArgumentOutOfRangeException($"{v} cannot be safely converted to JS");
        }
    }
}

internal class JsNumberConverter : JsonConverter<JsNumber>
{
    public override JsNumber Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        return new JsNumber(reader.GetDouble());
    }

    public override void Write(
        Utf8JsonWriter writer,
        JsNumber value,
        JsonSerializerOptions options)
    {
        writer.WriteNumberValue(value.Value);
    }
}
