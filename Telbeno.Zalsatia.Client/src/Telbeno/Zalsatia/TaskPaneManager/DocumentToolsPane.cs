using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using BRALATRA.ZALSATIA.Shared.Contracts.Data;
using Microsoft.Office.Interop.Word;
using Minerex.AbstractDocLibrary;
using Minerex.Common;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.TaskPaneManager
{
    /// <summary>
    /// A document tools pane: made for a document, it runs its tool on the document (check quotes,
    /// check cite format or the table of authorities) and lists what the tool found. The tools belong
    /// to Minerex.ClientFunctionality, which is built on this assembly, so they are made by name.
    /// </summary>
    public class DocumentToolsPane : UserControl
    {
        private const string Tools = "Minerex.ClientFunctionality.{0}, Minerex.ClientFunctionality";

        private readonly ListBox results = new ListBox { Dock = DockStyle.Fill };

        public DocumentToolsPane(TaskPaneType type, Document document)
        {
            Controls.Add(results);
            var progress = new ProgressFormViewModel();
            var lines = new List<string>();
            switch (type)
            {
                case TaskPaneType.CheckQuotes:
                    dynamic checkQuotes = Tool("CheckQuotes", document);
                    checkQuotes.Initialize(progress);
                    foreach (Quotation quote in checkQuotes.getQuoteList())
                    {
                        lines.Add(quote.levCost > 0 ? quote.userQuote + " | " + quote.fullCaseText + " | " + quote.suggestedQuote : quote.userQuote + " | " + quote.fullCaseText);
                    }
                    break;
                case TaskPaneType.CheckCiteFormat:
                    dynamic checkCiteFormat = Tool("CheckCiteFormat", document);
                    ((dynamic)Tool("CCFAnalyzeAction", checkCiteFormat)).Analyze(progress, true);
                    foreach (DocToolsCite cite in checkCiteFormat.Cites)
                    {
                        lines.Add(cite.changed ? cite.original_string + " -> " + WebUtility.HtmlDecode(cite.current_string) : cite.original_string);
                    }
                    break;
                case TaskPaneType.TOA:
                    dynamic toa = Tool("DirectTOA", document);
                    toa.Analyze(null, false, progress);
                    foreach (string heading in toa.get_toa_heading_list())
                    {
                        lines.Add(heading);
                        foreach (string entry in toa.get_toa_entry_by_heading(heading))
                        {
                            lines.Add("    " + WebUtility.HtmlDecode(entry));
                        }
                    }
                    break;
            }
            Lines = lines.ToArray();
            results.Items.AddRange(Lines);
        }

        /// <summary>What the tool found, one line each.</summary>
        public string[] Lines { get; private set; }

        private static object Tool(string name, object argument)
        {
            return Activator.CreateInstance(Type.GetType(string.Format(Tools, name), true), argument);
        }
    }
}
