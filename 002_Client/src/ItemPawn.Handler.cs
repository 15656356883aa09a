/// <summary>
/// The owner of an item pawn (the world or a snake), handed to each pawn when it is created.
/// </summary>
internal partial class ItemPawn
{
    public interface IHandler
    {
    }
}
