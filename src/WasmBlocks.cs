/*
 * Turns a parsed block into wrapper objects whose public properties expose the block's fields as
 * strings, byte arrays and JsNumber values. Parse reads one block from raw bytes, and Convert
 * picks the wrapper by the block's runtime type. Encapsulation wrappers call Convert again on
 * their inner block, so nested blocks are wrapped lazily, each time Inner is read.
 */
using Pelbeno.Ledger.Parser;

namespace Ledger.Parser.Wasm;

/// <summary>
/// Holds the parsed block; derived wrappers add getters that reshape its fields, and Type gives the
/// block's kind as text.
/// </summary>
public class WasmBlock<T> where T : IBlock
{
    protected T Source { get; }

    public string Type
    {
        get
        {
            return Source.Type.ToString();
        }
    }

    public WasmBlock(T source)
    {
        Source = source;
    }
}

public class WasmEncapsulation<T> : WasmBlock<T> where T : IEncapsulation
{
    /// <summary>
    /// Typed as object because the inner block can be of any kind. Convert builds a new wrapper on
    /// every read, so an unsupported inner block throws only when this property is read.
    /// </summary>
    public object Inner
    {
        get
        {
            return WasmBlockParser.Convert(Source.Inner);
        }
    }

    public WasmEncapsulation(T source) : base(source) { }
}

public class WasmDataBlock : WasmBlock<DataBlock>
{
    /// <summary>
    /// Each byte-valued getter in these wrappers calls ToArray on every access, and nothing is
    /// cached between reads.
    /// </summary>
    public byte[] data
    {
        get
        {
            return Source.Data.ToArray();
        }
    }

    public WasmDataBlock(DataBlock source) : base(source) { }
}

internal class WasmInContextEncapsulation : WasmEncapsulation<InContextEncapsulation>
{
    public byte[] ContextLinkHash
    {
        get
        {
            return Source.ContextLinkHash.ToArray();
        }
    }

    public WasmInContextEncapsulation(InContextEncapsulation source) : base(source) { }
}

public class WasmAckBlock : WasmBlock<AckBlock>
{

    public JsNumber TargetIndex
    {
        get
        {
            // This goes through JsNumber's implicit conversion, so an index outside ±(2^53 − 1)
            // throws ArgumentOutOfRangeException from this getter instead of losing precision.
            return Source.TargetIndex;
        }
    }

    public byte[] TargetLinkHash
    {
        get
        {
            return Source.TargetLinkHash.ToArray();
        }
    }

    public WasmAckBlock(AckBlock source) : base(source) { }
}

internal class WasmPolicyBlock : WasmBlock<PolicyBlock>
{
    public JsNumber Version
    {
        get
        {
            // Same checked conversion as TargetIndex, so an out-of-range version fails when it is
            // read.
            return Source.Version;
        }
    }

    public byte[] Policy
    {
        get
        {
            return Source.Policy.ToArray();
        }
    }

    public WasmPolicyBlock(PolicyBlock source) : base(source) { }
}

internal class WasmPreviousBlockEncapsulation : WasmEncapsulation<PreviousBlockEncapsulation>
{
    public byte[] PreviousBlockHash
    {
        get
        {
            return Source.PreviousBlockHash.ToArray();
        }
    }

    public WasmPreviousBlockEncapsulation(PreviousBlockEncapsulation source) : base(source) { }
}

public class WasmReferenceBlock : WasmBlock<ReferenceBlock>
{
    public byte[][] Hashes
    {
        get
        {
            // Each hash becomes its own array in source order, giving a jagged array; an empty
            // sequence yields an empty outer array.
            return Source.Hashes.Select(h => h.ToArray()).ToArray();
        }
    }

    public WasmReferenceBlock(ReferenceBlock source) : base(source) { }
}

public class WasmAuthorSignatureEncapsulation : WasmEncapsulation<AuthorSignatureEncapsulation>
{
    public byte[] AuthorId
    {
        get
        {
            return Source.AuthorId.ToArray();
        }
    }

    public byte[] AuthorSignature
    {
        get
        {
            return Source.AuthorSignature.ToArray();
        }
    }

    public WasmAuthorSignatureEncapsulation(AuthorSignatureEncapsulation source) : base(source) { }
}

public class WasmAddAuthorsBlock : WasmBlock<AddAuthorsBlock>
{
    public byte[][] AuthorKeys
    {
        get
        {
            return Source.AuthorKeys.Select(k => k.ToArray()).ToArray();
        }
    }

    public WasmAddAuthorsBlock(AddAuthorsBlock source) : base(source) { }
}

public class WasmUpdateContextEncapsulation : WasmEncapsulation<UpdateContextEncapsulation>
{
    /// <summary>
    /// Exposes only the inherited Type and Inner.
    /// </summary>
    public WasmUpdateContextEncapsulation(UpdateContextEncapsulation source) : base(source) { }
}

public static class WasmBlockParser
{
    public static object Parse(byte[] data)
    {
        // ReadBlock decodes a block from the buffer, and Convert then wraps it.
        var block = new ReadOnlyMemory<byte>(data).ReadBlock();

        return Convert(block);
    }

    public static object Convert(IBlock block)
    {
        // Each listed concrete type maps to one wrapper. Any other type, and a null block (which
        // only the discard arm matches), throws NotImplementedException.
        return block switch {
            AckBlock b => new WasmAckBlock(b),
            AddAuthorsBlock b => new WasmAddAuthorsBlock(b),
            AuthorSignatureEncapsulation b => new WasmAuthorSignatureEncapsulation(b),
            DataBlock b => new WasmDataBlock(b),
            InContextEncapsulation b => new WasmInContextEncapsulation(b),
            PolicyBlock b => new WasmPolicyBlock(b),
            PreviousBlockEncapsulation b => new WasmPreviousBlockEncapsulation(b),
            ReferenceBlock b => new WasmReferenceBlock(b),
            UpdateContextEncapsulation b => new WasmUpdateContextEncapsulation(b),
            _ => throw new NotImplementedException()
        };
    }
}
