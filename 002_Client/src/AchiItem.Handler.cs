/// <summary>
/// The achievement list's handler: the grid hands it to each row as the row's handler.
/// </summary>
internal partial class AchiItem
{
    public interface IHandler : AchiDataItem.IHandler
    {
    }
}
