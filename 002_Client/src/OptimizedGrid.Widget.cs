/// <summary>
/// The item types the grid hands between its IHandler and its widgets: a row's content and the
/// handler a widget reports to. Widgets cast them to their own Content and IHandler.
/// </summary>
public partial class OptimizedGrid
{
    public interface IGridWidgetContent
    {
    }

    public interface IGridWidgetHandler
    {
    }
}
