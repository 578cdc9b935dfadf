/*
 * Backs the about dialog for the abbreviation tool. The constructor wires six commands to private
 * handlers and copies contact details, links, legal text and versions from Configuration and the
 * resource strings into properties the view binds to. The mail, help, acknowledgments, privacy and
 * EULA handlers pass a mailto URI, a URL or a file path to Process.Start. The acknowledgments,
 * privacy and EULA handlers swallow any exception, so a launch that fails leaves the dialog
 * unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AnalysisClient.Interfaces;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class AbbreviationAboutDialogViewModel : WindowViewModel
    {
        public ICommand CloseCommand { get; private set; }
        public ICommand MailToCommand { get; private set; }
        public ICommand HelpCommand { get; private set; }
        public ICommand AcknowledgmentsCommand { get; }
        public ICommand PrivacyPolicyCommand { get; }
        public ICommand EulaCommand { get; }
        public string PrivacyPolicyUrl { get; }
        public string Email { get; }
        public string HelpUrl { get; }

        public string CloseButtonText => Properties.Resources.AboutDialogCloseButtonText;

        public string AcknowledgmentsLinkText => Properties.Resources.AboutDialogAcknowledgementsLinkText;

        public string EulaLinkText => Properties.Resources.AboutDialogEulaLinkText;
        
        public string PrivacyPolicyText => Properties.Resources.AboutDialogPrivacyPolicyText;

        public string EmailLink => $"mailto:{Email}";
        public string ClientVersion { get; private set; }
        public string ServerVersion { get; private set; }
        public string Copyright { get; private set; }
        public string PatentWording { get; private set; }
        public string ServerUrl { get; private set; }
        public string Phone { get; private set; }

        public string AcknowlegementsFilePath
        {
            get
            {
                Uri uriResult;
                uriResult = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                return Path.Combine(Path.GetDirectoryName(uriResult.LocalPath) ?? string.Empty, "Acknowledgments.txt");
            }
        }

        public AbbreviationAboutDialogViewModel()
        {
            CloseCommand = new DelegateCommand(RequestClose);
            MailToCommand = new DelegateCommand(MailTo);
            HelpCommand = new DelegateCommand(OpenHelp);
            AcknowledgmentsCommand = new DelegateCommand(DisplayAcknowlegments);
            EulaCommand = new DelegateCommand(DisplayEula);
            PrivacyPolicyCommand = new DelegateCommand(DisplayPrivacyPolicy);
            Email = Configuration.AboutInfoEmail;
            Phone = Configuration.AboutInfoPhone;
            HelpUrl = Configuration.AbbreviationHelpUrl;
            PrivacyPolicyUrl = Configuration.PrivacyPolicyUrl;
            Copyright = Properties.Resources.AboutDialogCopyright;
            PatentWording = Properties.Resources.AbbreviationAboutDialogPatentWording;
            // ClickOnce installs report their publish version; any other install reports the
            // application version.
            ClientVersion = Configuration.IsClickOnceApplication ? Configuration.PublishVersion : Configuration.ApplicationVersion;
            ServerVersion = Configuration.ServerVersion;
            // This is an explicit cast, so Configuration must implement IServerData here or an
            // InvalidCastException is thrown.
            ServerUrl = ((IServerData) Configuration).ServerBaseAddress;
        }

        /// <summary>
        /// This handler and OpenHelp have no try/catch, so an exception from starting the mail
        /// client or browser propagates out of the command.
        /// </summary>
        private void MailTo()
        {
            Process.Start(EmailLink);
        }

        private void OpenHelp()
        {
            Process.Start(HelpUrl);
        }

        private void DisplayAcknowlegments()
        {
            try
            {
                Process.Start(AcknowlegementsFilePath);
            }
            catch (Exception)
            {
                // no op - do not show dialog if this fails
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
                // no op - do not show dialog if this fails
            }
        }

        /// <summary>
        /// Opens a fixed web address; unlike the privacy and help links, it is not read from
        /// Configuration.
        /// </summary>
        private void DisplayEula()
        {
            try
            {
                Process.Start(new ProcessStartInfo("https://support.docvendor.example/s/eula-current"));
            }
            catch (Exception)
            {
                // no op - do not show dialog if this fails
            }
        }
    }
}
