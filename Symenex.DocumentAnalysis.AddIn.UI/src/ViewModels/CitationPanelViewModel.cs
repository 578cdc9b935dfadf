/*
 * Backs the citation panel for one result item. Copy puts the item title on the clipboard.
 * Research opens a lookup page for each research source enabled in Configuration; each page is a
 * find URL on the configured lookup base address that carries the source's type number and the
 * URL-encoded search text. Both actions record a telemetry event.
 */
using Symenex.DocumentAnalysis.AddIn.UI.Loggers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    internal class CitationPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the type query value in the lookup URL, one value per research source.
        /// </summary>
        private const int CitationLookupTypeGoogleScholar = 2;
        private const int CitationLookupTypeTelbenoAdvance = 3;
        private const int CitationLookupTypeFastcase = 4;

        /// <summary>
        /// The result item whose title and citation lookups feed both commands.
        /// </summary>
        private readonly ItemViewModel _item;

        protected readonly IExtendedLogger Logger;

        public CitationPanelViewModel(ItemViewModel item)
        {
            _item = item;

            CopyCommand = new DelegateCommand(OnCopy);
            ResearchCommand = new DelegateCommand(OnResearch);

            Logger = AddinLogger.Instance;
        }

        /// <summary>
        /// The search text is the Telbeno lookup value, then the Google Scholar lookup value, and the
        /// item title when neither exists or there are no lookups.
        /// </summary>
        private void OnResearch()
        {
            string research;
            // A lookup list that is present but empty also falls back to the title.
            if (_item.CitationLookups != null)
            {
                var telbenoLookup = _item.CitationLookups.FirstOrDefault(l => l.Type == DocumentAnalysis.AnalysisClient.Data.Analysis.Response.CitationLookupType.TelbenoAdvanceSearch);
                if (telbenoLookup == null)
                {
                    telbenoLookup = _item.CitationLookups.FirstOrDefault(l => l.Type == DocumentAnalysis.AnalysisClient.Data.Analysis.Response.CitationLookupType.GoogleScholarSearch);
                }
                if (telbenoLookup != null)
                {
                    research = telbenoLookup.Value;
                }
                else
                {
                    research = _item.Title;
                }
            }
            else
            {
                research = _item.Title;
            }

            var baseAddress = Configuration.LookupBaseAddress;
            // Appends a slash when it is missing, so the relative find path lands after the last
            // segment of the base address instead of being glued onto it.
            if (!baseAddress.EndsWith("/"))
            {
                baseAddress += "/";
            }

            // Passed as delayStart, so a launch that follows an earlier one waits before opening.
            bool firstSearch = false;
            // Collects the names of the launched sources for telemetry, joined by the separator;
            // it stays empty when no source is enabled.
            System.Text.StringBuilder researchSources = new System.Text.StringBuilder();
            string listSeparator = "; ";
            
            if (Configuration.EnableGoogleScholar)
            {
                LaunchResearchWebPage(baseAddress, CitationLookupTypeGoogleScholar, research, firstSearch);
                firstSearch = true;
                researchSources.Append("Google Scholar");
            }

            if (Configuration.EnableTelbenoAdvance)
            {
                LaunchResearchWebPage(baseAddress, CitationLookupTypeTelbenoAdvance, research, firstSearch);
                // Toggling means Fastcase is delayed only when exactly one of Google Scholar and
                // Telbeno was launched; with both enabled, Fastcase starts without delay.
                firstSearch = !firstSearch;

                if (researchSources.Length > 0)
                {
                    researchSources.Append(listSeparator);
                }
                researchSources.Append("Telbeno Advance");
            }

            if (Configuration.EnableFastcase)
            {
                LaunchResearchWebPage(baseAddress, CitationLookupTypeFastcase, research, firstSearch);

                if (researchSources.Length > 0)
                {
                    researchSources.Append(listSeparator);
                }
                researchSources.Append("Fastcase");
            }

            //record custom telemetry event
            var dict = new Dictionary<string, string>
                       {
                           { "Case Research Source", researchSources.ToString() }
                       };
            Logger.RecordEvent("Case Citation Research Clicked", dict);
        }

        /// <summary>
        /// When delayed, blocks the calling thread for 700 ms, then passes the URL to
        /// Process.Start. UrlEncode turns a citation such as 'A v. B' into 'A+v.+B'.
        /// </summary>
        private static void LaunchResearchWebPage(string baseAddress, int researchEngineType, string citation, bool delayStart)
        {
            if (delayStart)
            {
                // sometimes Telbeno redirects straight to a hit page if we don't wait long
                // enough between this POST and the next one.
                Thread.Sleep(700);
            }
            Process.Start($"{baseAddress}find?type={researchEngineType}&a1={HttpUtility.UrlEncode(citation)}");
        }

        /// <summary>
        /// Tests the same three flags that OnResearch checks, so the button shows only when at
        /// least one page would be launched.
        /// </summary>
        public bool ShowResearchButton
        {
            get
            {
                return Configuration.EnableGoogleScholar || Configuration.EnableTelbenoAdvance || Configuration.EnableFastcase;
            }
        }

        #region Commands

        public ICommand CopyCommand { get; }
        public ICommand ResearchCommand { get; }

        /// <summary>
        /// Copies the plain title, not any lookup value used for research.
        /// </summary>
        private void OnCopy()
        {
            Clipboard.SetText(_item.Title);

            //record telemetry event
            Logger.RecordEvent("Copy Citation");
        }

        #endregion
    }
}
