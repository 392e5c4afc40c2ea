/*
 * The block classes that BlockReader builds, one per BlockType value. Each class returns a
 * constant Type that matches its class name and holds its fields in the order they appear in the
 * data, because BlockReader passes arguments as it reads them. Encapsulations add their own fields
 * and then hold a whole inner block as Inner. A parsed block is therefore a chain of
 * encapsulations that ends in one plain block.
 */
namespace Pelbeno.Ledger.Parser;

/// <summary>
/// Type lets callers tell blocks apart without type tests; every class here returns a fixed value
/// rather than storing one.
/// </summary>
public interface IBlock
{
    BlockType Type { get; }
}

/// <summary>
/// A block that carries another whole block inside it.
/// </summary>
public interface IEncapsulation : IBlock
{
    /// <summary>
    /// Inner can itself be an encapsulation, so nesting depth follows the data: hex 02…04…00… gives
    /// AuthorSignature around InContext around Ack.
    /// </summary>
    IBlock Inner { get; }
}

// Byte fields in the blocks below are slices of the parsed data, not copies.

public class AckBlock(ulong targetIndex, ReadOnlyMemory<byte> targetLinkHash) : IBlock
{
    public BlockType Type
    {
        get
        {
            return BlockType.Ack;
        }
    }

    /// <summary>
    /// Read as 8 little-endian bytes, so the full ulong range is accepted; an index of 2^53 parses
    /// fine.
    /// </summary>
    public ulong TargetIndex { get; } = targetIndex;

    public ReadOnlyMemory<byte> TargetLinkHash { get; } = targetLinkHash;
}

/// <summary>
/// The list's count comes from a 4-byte field, and entries can be empty: count 2 with lengths 1 and
/// 0 gives one one-byte key and one empty key.
/// </summary>
public class AddAuthorsBlock(IReadOnlyList<ReadOnlyMemory<byte>> authorKeys) : IBlock
{
    public BlockType Type
    {
        get
        {
            return BlockType.AddAuthors;
        }
    }

    public IReadOnlyList<ReadOnlyMemory<byte>> AuthorKeys { get; } = authorKeys;
}

/// <summary>
/// Parameter order is the data order: id bytes, then signature bytes, then the inner block last.
/// </summary>
public class AuthorSignatureEncapsulation(
    ReadOnlyMemory<byte> authorId,
    ReadOnlyMemory<byte> authorSignature,
    IBlock inner) : IEncapsulation
{
    public BlockType Type
    {
        get
        {
            return BlockType.AuthorSignature;
        }
    }

    public ReadOnlyMemory<byte> AuthorId { get; } = authorId;

    public ReadOnlyMemory<byte> AuthorSignature { get; } = authorSignature;

    public IBlock Inner { get; } = inner;
}

public class DataBlock(ReadOnlyMemory<byte> data) : IBlock
{
    public BlockType Type
    {
        get
        {
            return BlockType.Data;
        }
    }

    public ReadOnlyMemory<byte> Data { get; } = data;
}

public class InContextEncapsulation(
    ReadOnlyMemory<byte> contextLinkHash,
    IBlock inner) : IEncapsulation
{
    public BlockType Type
    {
        get
        {
            return BlockType.InContext;
        }
    }

    public ReadOnlyMemory<byte> ContextLinkHash { get; } = contextLinkHash;

    public IBlock Inner { get; } = inner;
}

/// <summary>
/// Version, like TargetIndex, is a full 8-byte unsigned number with no range check.
/// </summary>
public class PolicyBlock(ulong version, ReadOnlyMemory<byte> policy) : IBlock
{
    public BlockType Type
    {
        get
        {
            return BlockType.Policy;
        }
    }

    public ulong Version { get; } = version;

    public ReadOnlyMemory<byte> Policy { get; } = policy;
}

public class PreviousBlockEncapsulation(
    ReadOnlyMemory<byte> previousBlockHash,
    IBlock inner) : IEncapsulation
{
    public BlockType Type
    {
        get
        {
            return BlockType.PreviousBlock;
        }
    }

    public ReadOnlyMemory<byte> PreviousBlockHash { get; } = previousBlockHash;

    public IBlock Inner { get; } = inner;
}

public class ReferenceBlock(IReadOnlyList<ReadOnlyMemory<byte>> hashes) : IBlock
{
    public BlockType Type
    {
        get
        {
            return BlockType.Reference;
        }
    }

    public IReadOnlyList<ReadOnlyMemory<byte>> Hashes { get; } = hashes;
}

/// <summary>
/// Having no field of its own, its data is the type byte 08 followed directly by the inner block's
/// type byte, as in 0806….
/// </summary>
public class UpdateContextEncapsulation(IBlock inner) : IEncapsulation
{
    public BlockType Type
    {
        get
        {
            return BlockType.UpdateContext;
        }
    }

    public IBlock Inner { get; } = inner;
}
