namespace Telbeno.Zalsatia.Gadgets
{
    /// <summary>The manager of the right-hand panes' gadgets, made when the add-in's tab is first selected.</summary>
    public class PaneManager
    {
    }
}
