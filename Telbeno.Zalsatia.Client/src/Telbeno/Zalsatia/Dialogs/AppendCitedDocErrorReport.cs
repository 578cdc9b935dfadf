using System.Collections.Generic;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>Lists the citations whose full text could not be appended, each with the reason.</summary>
    public class AppendCitedDocErrorReport : Form
    {
        public AppendCitedDocErrorReport(Dictionary<string, string> retrievalFailedCitations)
        {
            Text = "Append Cited Documents";
            Width = 600;
            Height = 400;
            StartPosition = FormStartPosition.CenterScreen;
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Citation", 300);
            list.Columns.Add("Reason", 280);
            // One row per dictionary entry, keyed by citation, so a citation appears at most once;
            // an empty dictionary shows an empty list.
            foreach (var failed in retrievalFailedCitations)
            {
                list.Items.Add(new ListViewItem(new[] { failed.Key, failed.Value }));
            }
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // The list is added before the button because docking lays out the last-added control
            // first: the button takes the bottom strip and the list fills the rest.
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
