using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper
{
    public enum CustomMessageButtons
    {
        YesNo,
        /// <summary>
        /// Same value as YesNo, so either name compares equal.
        /// </summary>
        YESNO = YesNo
    }

    public enum CustomMessageIcons
    {
        None,
        Question
    }

    public enum CustomMessageReturn
    {
        Yes,
        No,
        Cancel,
        /// <summary>
        /// These upper-case names, and Button1, are aliases, so callers using either spelling get
        /// the same value.
        /// </summary>
        YES = Yes,
        NO = No,
        CANCEL = Cancel,
        Button1 = Yes
    }

    /// <summary>The add-in's Yes/No question box; closing it without an answer gives Cancel.</summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Asks <paramref name="text"/>. With <paramref name="showDoNotAskAgain"/> the box offers
        /// "Do not show this message again", which turns the notification preference off.
        /// </summary>
        public static CustomMessageReturn Show(string text, string caption, CustomMessageButtons buttons, CustomMessageIcons icon = CustomMessageIcons.None, bool showDoNotAskAgain = false)
        {
            // Disposing the form also disposes its controls, so doNotAsk.Checked must be read
            // before the using block ends.
            using (Form form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(400, 140);
                int left = 12;
                if (icon == CustomMessageIcons.Question)
                {
                    form.Controls.Add(new PictureBox { Image = SystemIcons.Question.ToBitmap(), Bounds = new Rectangle(12, 12, 32, 32) });
                    // Moves the text right of the 32-pixel icon. The width 388 - left keeps its
                    // right edge at 388 either way.
                    left = 56;
                }
                form.Controls.Add(new Label { Text = text, Bounds = new Rectangle(left, 12, 388 - left, 72) });
                CheckBox doNotAsk = new CheckBox { Text = "Do not show this message again", Bounds = new Rectangle(12, 106, 210, 24), Visible = showDoNotAskAgain };
                Button yes = new Button { Text = "Yes", DialogResult = DialogResult.Yes, Bounds = new Rectangle(232, 105, 75, 25) };
                Button no = new Button { Text = "No", DialogResult = DialogResult.No, Bounds = new Rectangle(313, 105, 75, 25) };
                form.Controls.AddRange(new Control[] { doNotAsk, yes, no });
                // Enter answers Yes. No CancelButton is set, so only the title-bar close gives
                // Cancel.
                form.AcceptButton = yes;

                DialogResult result = form.ShowDialog();
                // The preference is turned off only when Yes was chosen with the box ticked.
                // Ticking and then answering No keeps asking.
                if (doNotAsk.Checked && result == DialogResult.Yes)
                {
                    // This setter also writes the user preferences file right away.
                    Preferences.Current.ShowNotificationMessageBox = bool.FalseString;
                }
                return result == DialogResult.Yes ? CustomMessageReturn.Yes : result == DialogResult.No ? CustomMessageReturn.No : CustomMessageReturn.Cancel;
            }
        }
    }

    /// <summary>
    /// A notice of one line, or of four parts (heading, text before the link, link text, text
    /// after). Ticking "Do not show this message again" leaves the element named by the
    /// preference key (e.g. "suppressalertversion") set in the user preferences.
    /// </summary>
    public class CustomMessage : Form
    {
        private readonly CheckBox doNotShow = new CheckBox();
        private readonly string preferenceKey;

        public CustomMessage(string[] messageParts, string preferenceKey)
        {
            this.preferenceKey = preferenceKey;
            Text = TelbenoConfiguration.TelbenoConfigurationInstance.BrandName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 170);
            // Four or more parts give the heading, a blank line, then parts 1 to 3 joined by
            // spaces. For example {"A","B","C","D","E"} gives "A\r\n\r\nB C D", and extra parts
            // are dropped. Fewer parts give one line each.
            string message = messageParts.Length >= 4
                ? messageParts[0] + "\r\n\r\n" + messageParts[1] + " " + messageParts[2] + " " + messageParts[3]
                : string.Join("\r\n", messageParts);
            Controls.Add(new Label { Text = message, Bounds = new Rectangle(12, 12, 396, 100) });
            doNotShow.Text = "Do not show this message again";
            doNotShow.SetBounds(12, 134, 230, 24);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(333, 133, 75, 25) };
            Controls.AddRange(new Control[] { doNotShow, ok });
            AcceptButton = ok;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            XElement preferences = Preferences.Current.UserPreferencesElement;
            // An existing element with this key is left as it is, even if its value is false. A
            // new one is added only to the element in memory.
            if (doNotShow.Checked && preferences != null && !preferences.Elements(preferenceKey).Any())
            {
                // Writes "true" in lower case; bool.TryParse reads that regardless of case.
                preferences.Add(new XElement(preferenceKey, new XAttribute("value", bool.TrueString.ToLowerInvariant())));
            }
        }
    }
}
