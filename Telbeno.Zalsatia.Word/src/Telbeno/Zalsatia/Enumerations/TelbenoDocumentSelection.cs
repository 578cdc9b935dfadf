namespace Telbeno.Zalsatia.Enumerations
{
    /// <summary>The document-level tool whose results a clicked link is shown in.</summary>
    public enum TelbenoDocumentSelection
    {
        Background,
        Shepards
    }
}
