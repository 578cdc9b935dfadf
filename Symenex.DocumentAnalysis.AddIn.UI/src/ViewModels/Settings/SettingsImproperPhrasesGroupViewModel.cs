/*
 * Presents one phrase group on the improper-phrases settings page. The group's phrases are split
 * into a suggested list and an improper list. Its setting flags, together with the markup of its
 * first proper phrase, are turned into a list of localized messages. Each of these and the sort
 * key is built on first read and then cached, so later changes to PhraseGroupSetting are not
 * reflected. RemoveMarkupTags strips angle-bracket tags for display and sorting. Instances are
 * made through CreateFromApiEntity by the list view model passed in as parent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels.Settings
{
    /// <summary>
    ///     SettingsImproperPhrasesGroupViewModel.cs
    ///     Contains the implementation of the SettingsImproperPhrasesGroupViewModel class
    /// </summary>
    public class SettingsImproperPhrasesGroupViewModel : SettingsContentViewModel
    {
        private readonly IAnalysisClientWordUi _api;
        private readonly SettingsImproperPhrasesGroupListViewModel _parentViewModel;
        private bool _isExpanded;
        private string _valueForSorting;
        private ObservableCollection<PhraseValueSetting> _suggestedPhrases;
        private ObservableCollection<PhraseValueSetting> _improperPhrases;
        private ObservableCollection<string> _settings;
        /// <summary>
        /// Read by the parent list when sorting, and the source of every cached collection below.
        /// </summary>
        public PhraseGroupSetting PhraseGroupSetting;

        public SettingsImproperPhrasesGroupViewModel(PhraseGroupSetting phraseGroupSetting,
            SettingsImproperPhrasesGroupListViewModel parentViewModel, IAnalysisClientWordUi api)
        {
            PhraseGroupSetting = phraseGroupSetting;
            _parentViewModel = parentViewModel;
            _api = api;

            // Reads the lazily built sort key at construction, so the display name is the first
            // phrase with its markup removed, or null when the group has no phrases.
            Name = ValueForSorting;
        }

        public string Name { get; private set; }
        public override bool HasSavedChanges { get; protected set; }

        public ObservableCollection<PhraseValueSetting> SuggestedPhrases
        {
            get
            {
                if (_suggestedPhrases == null)
                {
                    // When the group has proper phrases, only those are suggested; with none,
                    // every phrase is shown here instead. For example, phrases A (proper), B and C
                    // give [A], while B and C alone give [B, C].
                    var properPhrase = PhraseGroupSetting.Phrases.Where(x => x.IsProper).ToList();
                    _suggestedPhrases = properPhrase.Any()
                        ? new ObservableCollection<PhraseValueSetting>(properPhrase)
                        : new ObservableCollection<PhraseValueSetting>(PhraseGroupSetting.Phrases);
                }

                return _suggestedPhrases;
            }
        }

        public ObservableCollection<PhraseValueSetting> ImproperPhrases
        {
            get
            {
                if (_improperPhrases == null)
                {
                    // Keyed on SuggestedPhrases so the two lists never share a phrase: with no
                    // proper phrase, SuggestedPhrases already holds all phrases and this list
                    // stays empty.
                    _improperPhrases = SuggestedPhrases.Any(x => x.IsProper)
                        ? new ObservableCollection<PhraseValueSetting>(PhraseGroupSetting.Phrases.Where(x => !x.IsProper)
                            .ToList())
                        : new ObservableCollection<PhraseValueSetting>();
                }

                return _improperPhrases;
            }
        }

        public ObservableCollection<string> Settings
        {
            get
            {
                if (_settings == null)
                {
                    // Messages are appended in a fixed order: replace, capitalization, spacing,
                    // formatting, then the three match flags. With no proper phrase, the review
                    // message takes the place of the first four parts.
                    var properPhraseSetting = PhraseGroupSetting.Phrases.FirstOrDefault(x => x.IsProper);
                    _settings = new ObservableCollection<string>();
                    if (properPhraseSetting != null)
                    {
                        // The replace message appears only when there is an improper phrase to
                        // replace.
                        if (ImproperPhrases.Any())
                            _settings.Add(
                                Properties.Resources.SettingsImproperPhrasesReplace);

                        // Tags are removed from the escaped value for the case and hyphen checks.
                        // The format checks below use the raw value with spaces removed, so a tag
                        // written as <w:vertAlign w:val=...> matches the space-free literals.
                        var strippedProperValue = RemoveMarkupTags(properPhraseSetting.EscapedValue);
                        var strippedMarkupTagProperValue = properPhraseSetting.Value.Replace(" ", "");

                        // set the fixed phrase setting messages in the order as the correction is applied when auto correction is on

                        // capitalization
                        if (PhraseGroupSetting.Settings.HasFlag(EProperPhraseSetting.Capitalization))
                        {
                            // A value equal to its upper-case form counts as upper case, e.g.
                            // NASA; one equal to its lower-case form counts as lower case. A mix
                            // such as iPhone gets the general capitalization message. A value with
                            // no letters equals both forms and lands in the upper-case branch.
                            if (strippedProperValue.ToUpper() == strippedProperValue)
                            {
                                _settings.Add(Properties.Resources.SettingsImproperPhrasesUppercase);
                            }
                            else if (strippedProperValue.ToLower() == strippedProperValue)
                            {
                                _settings.Add(Properties.Resources.SettingsImproperPhrasesLowercase);
                            }
                            else
                            {
                                _settings.Add(Properties.Resources.SettingsImproperPhrasesCapitalization);
                            }
                        }

                        // spacing
                        if (PhraseGroupSetting.Settings.HasFlag(EProperPhraseSetting.Spacing))
                        {
                            var isNonBreakingHyphen = false;
                            var isNonBreakingSpace = false;

                            // non-breaking hyphen
                            if (strippedMarkupTagProperValue.Contains(@"<w:noBreakHyphen/>") ||
                                properPhraseSetting
                                    .Value.Contains(@"^nbh"))
                            {
                                isNonBreakingHyphen = true;
                                _settings.Add(
                                    Properties.Resources
                                        .SettingsImproperPhrasesNonBreakingHyphen);
                            }

                            // non-breaking space
                            if (properPhraseSetting.Value.Contains(@"^nbs"))
                            {
                                isNonBreakingSpace = true;
                                _settings.Add(
                                    Properties.Resources
                                        .SettingsImproperPhrasesNonBreakingSpace);
                            }

                            // The plain hyphenation or spacing message is shown only when neither
                            // non-breaking marker was found. A stripped value containing '-' gives
                            // hyphenation; anything else gives spacing.
                            if (!(isNonBreakingHyphen || isNonBreakingSpace))
                            {
                                if (strippedProperValue.Contains("-"))
                                {
                                    _settings.Add(
                                        Properties.Resources
                                            .SettingsImproperPhrasesHyphenation);
                                }
                                else
                                {
                                    _settings.Add(
                                        Properties.Resources
                                            .SettingsImproperPhrasesSpacing);
                                }
                            }
                        }

                        // format
                        if (PhraseGroupSetting.Settings.HasFlag(EProperPhraseSetting.Formatting))
                        {
                            // Each run-property tag adds its own message independently, so a
                            // phrase that is both bold and italic yields both messages.
                            if (strippedMarkupTagProperValue.Contains(@"<w:b/>"))
                            {
                                _settings.Add(Properties.Resources.SettingsImproperPhrasesBold);
                            }

                            if (strippedMarkupTagProperValue.Contains(@"<w:i/>"))
                            {
                                _settings.Add(Properties.Resources.SettingsImproperPhrasesItalics);
                            }

                            if (strippedMarkupTagProperValue.Contains(@"<w:u/>"))
                            {
                                _settings.Add(Properties.Resources.SettingsImproperPhrasesUnderlined);
                            }

                            if (strippedMarkupTagProperValue.Contains(@"<w:vertAlignw:val=""subscript""/>"))
                            {
                                _settings.Add(
                                    Properties.Resources.SettingsImproperPhrasesSubscript);
                            }

                            if (strippedMarkupTagProperValue.Contains(@"<w:vertAlignw:val=""superscript""/>"))
                            {
                                _settings.Add(
                                    Properties.Resources.SettingsImproperPhrasesSuperscript);
                            }
                        }
                    }
                    else
                    {
                        _settings.Add(Properties.Resources.SettingsImproperPhrasesReview);
                    }

                    // The three match flags are listed whether or not the group has a proper
                    // phrase.
                    if (PhraseGroupSetting.Settings.HasFlag(EProperPhraseSetting.MatchCase))
                    {
                        _settings.Add(Properties.Resources.SettingsImproperPhrasesMatchCase);
                    }

                    if (PhraseGroupSetting.Settings.HasFlag(EProperPhraseSetting.MatchFormat))
                    {
                        _settings.Add(Properties.Resources.SettingsImproperPhrasesMatchFormat);
                    }

                    if (PhraseGroupSetting.Settings.HasFlag(EProperPhraseSetting.MatchSpacing))
                    {
                        _settings.Add(Properties.Resources.SettingsImproperPhrasesMatchSpacing);
                    }
                }

                return _settings;
            }
        }

        public string ValueForSorting
        {
            get
            {
                if (_valueForSorting == null)
                {
                    // The first phrase is used whether or not it is proper. For an empty group the
                    // result stays null, so this branch runs again on every read.
                    var properPhraseSetting = PhraseGroupSetting.Phrases.FirstOrDefault();
                    if (properPhraseSetting != null)
                    {
                        _valueForSorting = RemoveMarkupTags(properPhraseSetting.EscapedValue);
                    }
                }

                return _valueForSorting;
            }
        }

        /// <summary>
        /// Drops every character from a '&lt;' through the next '&gt;', e.g.
        /// &lt;w:b/&gt;Act&lt;/w:b&gt; becomes Act. A '&gt;' outside a tag is kept, and a '&lt;'
        /// with no closing '&gt;' drops the rest of the text.
        /// </summary>
        private string RemoveMarkupTags(string text)
        {
            var escapedValue = new StringBuilder();
            var isMarkupTag = false;
            foreach (var character in text)
            {
                if (character == '<')
                {
                    isMarkupTag = true;
                }

                if (!isMarkupTag)
                {
                    escapedValue.Append(character);
                }

                if (character == '>')
                {
                    isMarkupTag = false;
                }
            }

            return escapedValue.ToString();
        }

        /// <summary>
        /// Factory used by the parent list's projection; it adds nothing beyond the constructor.
        /// </summary>
        public static SettingsImproperPhrasesGroupViewModel CreateFromApiEntity(PhraseGroupSetting phraseGroupSetting,
            SettingsImproperPhrasesGroupListViewModel parent, IAnalysisClientWordUi api) =>
            new SettingsImproperPhrasesGroupViewModel(phraseGroupSetting, parent, api);

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
            }
        }

        /// <summary>
        /// Sets IsExpanded to false on every sibling in the parent's PhraseGroups except this
        /// instance, using Equals for the comparison.
        /// </summary>
        private void CollapseOtherRows()
        {
            _parentViewModel.PhraseGroups
                .ForEach(x => { if (!x.Equals(this)) { x.IsExpanded = false; } });
        }
    }
}
