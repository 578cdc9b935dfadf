/*
 * Display view of one finding: group, title and message with WordML variants, child count,
 * severity, report group, reference path data and anchor flag. MessageInlines uses WPF Inline
 * elements from System.Windows.Documents, so consumers work with WPF text content.
 */
using System.Collections.Generic;
using System.Windows.Documents;

using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AnalysisClient.Interfaces
{
    public interface IResultItem
    {
        string GroupName { get; set; }
        
        string GroupNameId { get; set; }

        string Title { get; }

        bool IsTitleWordML { get; }

        string TitleWordML { get; }

        string Message { get; }

        bool IsMessageWordML { get; }

        List<Inline> MessageInlines { get; }

        int AllChildrenCount { get; }

        Severity Severity { get; }

        string ReportGroup { get; }

        string ReferenceContainingPath { get; set; }

        string ReferenceContainingPathFirstChild { get; set; }

        bool IsAnchor { get; }

        List<string> ReferenceContainingPathAsComponents { get; set; }

        EGuiState GetGuiState();
    }
}
