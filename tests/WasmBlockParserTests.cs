/*
 * Tests parse hex through WasmBlockParser, serialize with web JSON options and compare the result
 * as an exact string. The expected text therefore fixes property names, their order and the base64
 * form of byte fields. They also check the safe-integer limits of JsNumber and the exceptions for
 * malformed input.
 */
using System.Text.Json;
using Ledger.Parser.Wasm;
using Pelbeno.Ledger.Parser;
using Xunit;

namespace Ledger.Parser.Wasm.Tests;

public class WasmBlockParserTests
{
    private static string ToJson(string hex)
    {
        return JsonSerializer.Serialize(WasmBlockParser.Parse(Convert.FromHexString(hex)), JsonSerializerOptions.Web);
    }

    /// <summary>
    /// First case traced: 02 AuthorSignature; length 1, ab gives "qw=="; length 1, cd gives "zQ==";
    /// 04 InContext; length 1, ee gives "7g=="; 00 Ack; 8-byte 5; length 1, ff gives "/w==".
    /// </summary>
    [Theory]
    [InlineData("0201000000ab01000000cd0401000000ee00050000000000000001000000ff",
        """{"authorId":"qw==","authorSignature":"zQ==","inner":{"contextLinkHash":"7g==","inner":{"targetIndex":5,"targetLinkHash":"/w==","type":"Ack"},"type":"InContext"},"type":"AuthorSignature"}""")]
    [InlineData("080601000000aa050700000000000000020000000102",
        """{"inner":{"previousBlockHash":"qg==","inner":{"version":7,"policy":"AQI=","type":"Policy"},"type":"PreviousBlock"},"type":"UpdateContext"}""")]
    [InlineData("010200000001000000aa00000000",
        """{"authorKeys":["qg==",""],"type":"AddAuthors"}""")]
    [InlineData("070100000001000000bb",
        """{"hashes":["uw=="],"type":"Reference"}""")]
    // The trailing ff is left unread.
    [InlineData("0302000000abcdff",
        """{"data":"q80=","type":"Data"}""")]
    public void ParsesEachBlockTypeToJson(string hex, string json)
    {
        Assert.Equal(json, ToJson(hex));
    }

    [Fact]
    public void JsNumberKeepsToTheSafeIntegerRange()
    {
        // 9007199254740991 is 2^53−1; it is accepted, while one step past either end throws.
        Assert.Equal(-9007199254740991, ((JsNumber)(-9007199254740991L)).Value);
        Assert.Throws<ArgumentOutOfRangeException>(() => (JsNumber)(-9007199254740992L));
        Assert.Throws<ArgumentOutOfRangeException>(() => (JsNumber)9007199254740992L);
        // An Ack index of 2^53 parses, and throws once it is read.
        Assert.Throws<ArgumentOutOfRangeException>(() => ToJson("00000000000000200000000000"));
        // A bare JSON number deserializes straight into JsNumber.
        Assert.Equal(5, JsonSerializer.Deserialize<JsNumber>("5").Value);
    }

    [Fact]
    public void RefusesWhatIsNotABlock()
    {
        // 09 is one past UpdateContext, the last defined type, so it hits the unknown-type branch.
        Assert.Throws<ArgumentException>(() => ToJson("09"));
        // A byte field, then a list's count, that run past the data.
        Assert.Throws<ArgumentOutOfRangeException>(() => ToJson("0302000000ab"));
        // The count ffffffff reads fine, but the first entry's length then finds no bytes left.
        Assert.Throws<ArgumentOutOfRangeException>(() => ToJson("07ffffffff"));
        // UnlistedBlock reports Type Data but is not a DataBlock, and Convert is expected to throw
        // for it.
        Assert.Throws<NotImplementedException>(() => WasmBlockParser.Convert(new UnlistedBlock()));
    }

    private class UnlistedBlock : IBlock
    {
        public BlockType Type
        {
            get
            {
                return BlockType.Data;
            }
        }
    }
}
