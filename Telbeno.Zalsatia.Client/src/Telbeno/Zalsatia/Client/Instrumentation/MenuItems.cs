namespace Telbeno.Zalsatia.Client.Instrumentation
{
    /// <summary>The context-menu operations usage is logged for (the operation names, lower case).</summary>
    public enum MenuItems
    {
        permanenthyperlink,
        permanentsheplink,
        appendciteddocs
    }
}
