namespace Telbeno.Zalsatia.Common
{
    /// <summary>ErrorCategory: the values the callers use.</summary>
    public enum ErrorCategory
    {
        /// <summary>
        /// Members have no explicit values; add new ones at the end to keep existing numbers.
        /// </summary>
        ClientServerFailure,
        ZalsatiaException,
        ServiceException,
        ShowDialog,
        AddInRibbon,
        PermanentHyperlink,
        ShepardizeErrors,
        ClientErrors,
        Application,
        APIError,
        Internal_Serivce_Error
    }
}
