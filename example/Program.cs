// Stands in for the JavaScript caller, which needs a browser host that these machines can't run:
// it takes one block as hex on the command line and prints what the browser would receive.
using System.Text.Json;
using Ledger.Parser.Wasm;

var block = WasmBlockParser.Parse(Convert.FromHexString(args[0]));
Console.WriteLine(JsonSerializer.Serialize(block, JsonSerializerOptions.Web));
