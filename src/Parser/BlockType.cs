namespace Pelbeno.Ledger.Parser;

/// <summary>
/// The first byte of every block; each name is its class's name less Block or Encapsulation.
/// </summary>
public enum BlockType : byte
{
    Ack,
    AddAuthors,
    AuthorSignature,
    Data,
    InContext,
    Policy,
    PreviousBlock,
    Reference,
    UpdateContext
}
