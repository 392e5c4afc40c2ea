using System.Buffers.Binary;

namespace Pelbeno.Ledger.Parser;

/// <summary>
/// Reads the binary layout: a type byte, then the block's fields in order. Numbers are 8 bytes and
/// lengths or counts 4 bytes, all little-endian; a byte field is its length, then its bytes; a list
/// is its count, then that many byte fields; an encapsulation's inner block comes last.
/// </summary>
public static class BlockReader
{
    /// <summary>
    /// Reads one block from the start of the data; bytes after it are left unread. An unknown type
    /// throws ArgumentException, data that ends inside a field ArgumentOutOfRangeException.
    /// </summary>
    public static IBlock ReadBlock(this ReadOnlyMemory<byte> data)
    {
        return Read(ref data);
    }

    private static IBlock Read(ref ReadOnlyMemory<byte> data)
    {
        var type = (BlockType)Take(ref data, 1).Span[0];

        // Arguments are evaluated left to right, so each field is read in its order in the data.
        return type switch {
            BlockType.Ack => new AckBlock(ReadNumber(ref data), ReadBytes(ref data)),
            BlockType.AddAuthors => new AddAuthorsBlock(ReadList(ref data)),
            BlockType.AuthorSignature => new AuthorSignatureEncapsulation(
                ReadBytes(ref data), ReadBytes(ref data), Read(ref data)),
            BlockType.Data => new DataBlock(ReadBytes(ref data)),
            BlockType.InContext => new InContextEncapsulation(ReadBytes(ref data), Read(ref data)),
            BlockType.Policy => new PolicyBlock(ReadNumber(ref data), ReadBytes(ref data)),
            BlockType.PreviousBlock => new PreviousBlockEncapsulation(ReadBytes(ref data), Read(ref data)),
            BlockType.Reference => new ReferenceBlock(ReadList(ref data)),
            BlockType.UpdateContext => new UpdateContextEncapsulation(Read(ref data)),
            _ => throw new ArgumentException($"Unknown block type {(byte)type}", nameof(data))
        };
    }

    /// <summary>
    /// Cuts the first count bytes off the data; throws ArgumentOutOfRangeException when fewer are
    /// left, or when the count is negative.
    /// </summary>
    private static ReadOnlyMemory<byte> Take(ref ReadOnlyMemory<byte> data, int count)
    {
        var taken = data.Slice(0, count);
        data = data.Slice(count);
        return taken;
    }

    private static ulong ReadNumber(ref ReadOnlyMemory<byte> data)
    {
        return BinaryPrimitives.ReadUInt64LittleEndian(Take(ref data, 8).Span);
    }

    private static uint ReadLength(ref ReadOnlyMemory<byte> data)
    {
        return BinaryPrimitives.ReadUInt32LittleEndian(Take(ref data, 4).Span);
    }

    private static ReadOnlyMemory<byte> ReadBytes(ref ReadOnlyMemory<byte> data)
    {
        // A length above int.MaxValue turns negative here, which Take refuses.
        return Take(ref data, (int)ReadLength(ref data));
    }

    private static List<ReadOnlyMemory<byte>> ReadList(ref ReadOnlyMemory<byte> data)
    {
        var count = ReadLength(ref data);
        var list = new List<ReadOnlyMemory<byte>>();
        for (var i = 0u; i < count; i++)
        {
            list.Add(ReadBytes(ref data));
        }
        return list;
    }
}
