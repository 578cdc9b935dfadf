/*
 * Supplies the values and commands that an About dialog binds to. The constructor reads the
 * contact details, versions, product name and server address once from the shared Configuration
 * and the string Resources, so later configuration changes are not picked up. The label texts, by
 * contrast, are read from Resources each time they are accessed. Each command passes a mailto
 * link, a file path or a web address to Process.Start, which hands it to the shell's default
 * handler. Three of these commands discard any exception, so a missing file or handler leaves the
 * dialog as it was.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.Licensing;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AboutDialogViewModel : WindowViewModel
    {
        public AboutDialogViewModel()
        {
            CloseCommand = new DelegateCommand(RequestClose);
            MailToCommand = new DelegateCommand(MailTo);
            AcknowledgmentsCommand = new DelegateCommand(DisplayAcknowlegments);
            EulaCommand = new DelegateCommand(DisplayEula);
            PrivacyPolicyCommand = new DelegateCommand(DisplayPrivacyPolicy);

            PrivacyPolicyUrl = Configuration.PrivacyPolicyUrl;
            Email = Configuration.AboutInfoEmail;
            Phone = Configuration.AboutInfoPhone;

            Copyright = Resources.AboutDialogCopyright;
            // DocumentAnalysis gets the standard patent text; any other product value gets the
            // litigation wording.
            PatentWording = Configuration.Product == SymenexProduct.DocumentAnalysis
                ? Resources.AboutDialogPatentWording
                : Resources.AboutDialogPatentWordingLitigation;

            // A ClickOnce install reports its publish version; any other install reports the
            // application version.
            ClientVersion = Configuration.IsClickOnceApplication
                ? Configuration.PublishVersion
                : Configuration.ApplicationVersion;

            ServerVersion = Configuration.ServerVersion;

            ProductName = Configuration.Product.ToString();

            // The cast throws InvalidCastException if the configuration object does not also
            // implement IServerData.
            ServerUrl = ((IServerData)Configuration).ServerBaseAddress;
        }

        public ICommand CloseCommand { get; }
        public ICommand MailToCommand { get; }
        public ICommand AcknowledgmentsCommand { get; }
        public ICommand EulaCommand { get; }
        public ICommand PrivacyPolicyCommand { get; }

        public string Email { get; }
        public string PrivacyPolicyUrl { get; }

        public string PrivacyPolicyText => Resources.AboutDialogPrivacyPolicyText;

        public string CloseButtonText => Resources.AboutDialogCloseButtonText;
        public string AcknowledgmentsLinkText => Resources.AboutDialogAcknowledgementsLinkText;
        public string EulaLinkText => Resources.AboutDialogEulaLinkText;

        public string EmailLink => string.Format("mailto:{0}", Email);

        public string ClientVersion { get; private set; }
        public string ServerVersion { get; private set; }

        public string Copyright { get; private set; }
        public string PatentWording { get; private set; }

        public string ServerUrl { get; private set; }

        public string Phone { get; private set; }

        public string ProductName { get; private set; }

        public string AcknowlegementsFilePath
        {
            get
            {
                // CodeBase is a file URI, so LocalPath turns it into a file system path to the
                // assembly. The file is then looked for next to that assembly. If GetDirectoryName
                // returns null, only the bare file name remains, which resolves against the
                // working directory.
                var uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                return Path.Combine(Path.GetDirectoryName(uri.LocalPath) ?? string.Empty, "Acknowledgments.txt");
            }
        }

        private void MailTo()
        {
            // The shell opens the mailto URI in the default mail client; this call has no
            // try/catch around it.
            Process.Start(EmailLink);
        }

        private void DisplayAcknowlegments()
        {
            try
            {
                // Errors such as a missing file or no associated program are swallowed.
                Process.Start(AcknowlegementsFilePath);
            }
            catch (Exception)
            {
                // Ignore ...
            }
        }

        private void DisplayPrivacyPolicy()
        {
            try
            {
                Process.Start(PrivacyPolicyUrl);
            }
            catch (Exception)
            {
                // Ignore ...
            }
        }

        private void DisplayEula()
        {
            try
            {
                // The EULA address is fixed here instead of being read from Configuration.
                Process.Start(new ProcessStartInfo("https://support.vendor.example/s/eula-current"));
            }
            catch (Exception)
            {
                // Ignore ...
            }
        }
    }
}
