/*
 * Adds comments for a list of items, labelled with a title for telemetry, and removes comments,
 * returning a bool.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    internal interface ICommentService
    {
        void AddComments(List<ItemViewModel> commentItems, string titleForTelemetry);
        bool RemoveComments();
    }
}
