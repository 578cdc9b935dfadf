/*
 * Translates settings between their stored string form and typed forms. ShapeSettingsForRequest
 * parses dictionary entries, defined-term settings and master lists into enum-based request
 * objects. ShapeDictionarySettingsForDb maps display names back through the Localization tables.
 * The ForUI methods turn parsed enum member names into localized resource strings through
 * ResourceHelper. Parsing uses Enum.TryParse throughout, so an entry whose text names no enum
 * member is either dropped or replaced by a default, depending on the field.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using Symenex.DocumentAnalysis.Core.Common.DataContracts;

namespace Symenex.DocumentAnalysis.Core.Common.Helpers
{
    public static class DataShaperHelper
    {
        /// <summary>
        /// settings.DictionaryEntries, DefinedTermSettings and MasterLists are each enumerated with
        /// foreach, so none of them may be null.
        /// </summary>
        public static RequestSettings ShapeSettingsForRequest(SettingsResponse settings)
        {
            var requestSettings = new RequestSettings();

            requestSettings.DictionaryAddendums = new List<DictionaryAddendum>();
            foreach (var setting in settings.DictionaryEntries)
            {
                // An entry is kept only when both Category and ResourceType name members of
                // EGroupName and EResourceType (case-sensitively); otherwise it is skipped without
                // error.
                if (Enum.TryParse(setting.Category, out EGroupName groupName) &&
                    Enum.TryParse(setting.ResourceType, out EResourceType resourceType))
                {
                    // Category and ResourceType become the parsed enum values, while ResourceName
                    // is passed through as Value.
                    requestSettings.DictionaryAddendums.Add(new DictionaryAddendum()
                    {
                        Category = groupName,
                        ResourceType = resourceType,
                        Value = setting.ResourceName
                    });
                }
            }

            requestSettings.DefinedTermFormats = new List<DefinedTermPattern>();
            foreach (var setting in settings.DefinedTermSettings)
            {
                // One DefinedTermPattern is built per setting; these locals start at the values it
                // gets when its group has no entry, for example Capitalized when no Capitalization
                // value appears.
                var stt = new List<DefinedTermFormatTotalText>();
                var c = ECapitalization.Capitalized;
                var tf = ETextFormatting.None;
                var q = EQuoteType.None;
                var b = EBracketType.None;

                var surroundingTextFollowing = new List<DefinedTermSettingValue>();
                var surroundingTextPreceding = new List<DefinedTermSettingValue>();
                
                // Values are applied in order, so for Quotes, Brackets and Capitalization the last
                // entry wins; entries whose Description names no EDescriptionGroup member are
                // ignored.
                foreach (var value in setting.Settings)
                {
                    if (Enum.TryParse(value.Description, out EDescriptionGroup description))
                    {
                        switch (description)
                        {
                            case EDescriptionGroup.Quotes:
                                // When the text does not parse, Enum.TryParse still writes the
                                // enum's zero value into q, replacing any earlier value.
                                Enum.TryParse(value.Value, out q);
                                break;
                            case EDescriptionGroup.Brackets:
                                Enum.TryParse(value.Value, out b);
                                break;
                            case EDescriptionGroup.Formats:
                                {
                                    // Format values accumulate as flags: the first parsed value
                                    // replaces None and each later one is OR-ed in, so entries A
                                    // then B give A | B; unparsable format values are skipped.
                                    if (tf is ETextFormatting.None)
                                    {
                                        if (Enum.TryParse(value.Value, out ETextFormatting type))
                                        {
                                            tf = type;
                                        }
                                    }
                                    else
                                    if (Enum.TryParse(value.Value, out ETextFormatting type))
                                    {
                                        tf |= type;
                                    }
                                    break;
                                }
                            case EDescriptionGroup.Capitalization:
                                // As with Quotes, a failed parse sets c to ECapitalization's zero
                                // value, which may differ from the Capitalized default.
                                Enum.TryParse(value.Value, out c);
                                break;
                            // Surrounding text is free text, so it is collected unparsed and
                            // turned into paired entries after the loop.
                            case EDescriptionGroup.PrecedingText:
                                surroundingTextPreceding.Add(value);
                                break;
                            case EDescriptionGroup.FollowingText:
                                surroundingTextFollowing.Add(value);
                                break;
                            default:
                                break;
                        }
                    }
                }

                // stt starts empty, so the result is the preceding-text entries followed by the
                // following-text entries, with Union dropping any that compare equal under the
                // element type's default equality.
                stt = stt.Union(BuildPrecedingText(surroundingTextPreceding)).Union(BuildFollowingText(surroundingTextFollowing)).ToList();
                
                // A pattern is added for every setting, even one with no recognized values, which
                // then carries only the defaults.
                requestSettings.DefinedTermFormats.Add(new DefinedTermPattern()
                {
                    Quotes = q,
                    Brackets = b,
                    TextFormatting = tf,
                    Capitalization = c,
                    SurroundingText = stt
                });
            }

            // Null master lists and lists with no abbreviations are left out of the request
            // entirely.
            requestSettings.MasterLists = new List<MasterList>();
            foreach (var masterList in settings.MasterLists)
            {
                if (masterList?.Abbreviations != null && masterList.Abbreviations.Count > 0)
                {
                    var localMasterList = new MasterList
                    {
                        Id = masterList.Id,
                        Name = masterList.Name,
                        MinimumAbbrOccurCount = masterList.MinimumAbbrOccurCount,
                        Abbreviations = new List<MasterListAbbreviation>()
                    };

                    // Each abbreviation is tagged with its parent list's Id; a LoaRule or
                    // ExpandRule text that names no enum member falls back to
                    // QualityCheckRuleDependent rather than to the enum's zero value.
                    foreach (var localMasterListValue in masterList.Abbreviations)
                    {
                        var masterListValue = new MasterListAbbreviation()
                        {
                            MasterListId = localMasterList.Id,
                            AbbreviatedForm = localMasterListValue.AbbreviatedForm,
                            ExpandedForm = localMasterListValue.ExpandedForm
                        };

                        if (Enum.TryParse(localMasterListValue.LoaRule, out ELoaRule loaRule))
                        {
                            masterListValue.LoaRule = loaRule;
                        }
                        else
                        {
                            masterListValue.LoaRule = ELoaRule.QualityCheckRuleDependent;
                        }

                        if (Enum.TryParse(localMasterListValue.ExpandRule, out EExpandRule expandRule))
                        {
                            masterListValue.ExpandRule = expandRule;
                        }
                        else
                        {
                            masterListValue.ExpandRule = EExpandRule.QualityCheckRuleDependent;
                        }

                        localMasterList.Abbreviations.Add(masterListValue);
                    }

                    requestSettings.MasterLists.Add(localMasterList);
                }
            }

            // Phrase group lists need no parsing and are passed on as they are.
            requestSettings.PhraseGroupLists = settings.PhraseGroupLists;

            return requestSettings;
        }

        /// <summary>
        /// Maps display text back to stored names: if the incoming CategoryName or ResourceType is
        /// a key in the Localization tables, the matched value's string form is stored, otherwise
        /// the incoming text is kept; Id and Value are carried over.
        /// </summary>
        public static DictionaryRequest ShapeDictionarySettingsForDb(DictionaryRequest setting)
        {
            return new DictionaryRequest()
            {
                Id = setting.Id,
                Value = setting.Value,
                CategoryName = Localization.GetCategoriesLocalized().TryGetValue(setting.CategoryName, out var category) ? category.ToString() : setting.CategoryName,
                ResourceType = Localization.ResourceTypes.TryGetValue(setting.ResourceType, out var resourceType) ? resourceType.ToString() : setting.ResourceType
            };
        }

        /// <summary>
        /// Only dictionary entries are localized here; defined-term settings and phrase group lists
        /// are carried over as given, and the response's other members keep their defaults.
        /// </summary>
        public static SettingsResponse ShapeSettingsForUI(SettingsResponse settings)
        {
            var localSettings = new SettingsResponse();

            localSettings.DictionaryEntries = ShapeDictionarySettingsForUI(settings.DictionaryEntries);
            localSettings.DefinedTermSettings = settings.DefinedTermSettings;
            localSettings.PhraseGroupLists = settings.PhraseGroupLists;

            return localSettings;
        }

        /// <summary>
        /// Entries are dropped unless both Category and ResourceType parse; the parsed enum member
        /// names are then used as resource keys, so both fields become localized strings, or null
        /// when no such resource exists.
        /// </summary>
        public static List<DictionarySetting> ShapeDictionarySettingsForUI(List<DictionarySetting> settings)
        {
            var localDictionarySettings = new List<DictionarySetting>();

            foreach (var setting in settings)
            {
                if (Enum.TryParse(setting.Category, out EGroupName groupName) &&
                    Enum.TryParse(setting.ResourceType, out EResourceType resourceType))
                {
                    localDictionarySettings.Add(new DictionarySetting()
                    {
                        Id = setting.Id,
                        ResourceName = setting.ResourceName,
                        Category = ResourceHelper.GetResourceValue(groupName.ToString()),
                        ResourceType = ResourceHelper.GetResourceValue(resourceType.ToString())
                    });
                }
            }

            return localDictionarySettings;
        }

        /// <summary>
        /// Rebuilds each defined-term setting with localized text, keeping Id and only those values
        /// whose Description parses and, for the four enum-backed groups, whose Value parses to
        /// that group's enum; the enum member name is the resource key for both Description and
        /// Value.
        /// </summary>
        public static List<DefinedTermSetting> ShapeDefinedTermSettingsForUI(List<DefinedTermSetting> settings)
        {
            var localDefinedTermSettings = new List<DefinedTermSetting>();

            foreach (var setting in settings)
            {
                var localSetting = new DefinedTermSetting
                {
                    Id = setting.Id,
                    Settings = new List<DefinedTermSettingValue>()
                };

                foreach (var value in setting.Settings)
                {
                    // Values whose Description is not an EDescriptionGroup name, or whose group
                    // has no case below, produce no entry.
                    if (Enum.TryParse(value.Description, out EDescriptionGroup description))
                    {
                        switch (description)
                        {
                            case EDescriptionGroup.Quotes:
                                {
                                    if (Enum.TryParse(value.Value, out EQuoteType q))
                                    {
                                        var localValue = new DefinedTermSettingValue
                                        {
                                            Description = ResourceHelper.GetResourceValue(description.ToString()),
                                            Value = ResourceHelper.GetResourceValue(q.ToString())
                                        };
                                        localSetting.Settings.Add(localValue);
                                    }
                                    break;
                                }
                            case EDescriptionGroup.Brackets:
                                {
                                    if (Enum.TryParse(value.Value, out EBracketType b))
                                    {
                                        var localValue = new DefinedTermSettingValue
                                        {
                                            Description = ResourceHelper.GetResourceValue(description.ToString()),
                                            Value = ResourceHelper.GetResourceValue(b.ToString())
                                        };
                                        localSetting.Settings.Add(localValue);
                                    }
                                    break;
                                }
                            case EDescriptionGroup.Formats:
                                {
                                    if (Enum.TryParse(value.Value, out ETextFormatting tf))
                                    {
                                        var localValue = new DefinedTermSettingValue
                                        {
                                            Description = ResourceHelper.GetResourceValue(description.ToString()),
                                            Value = ResourceHelper.GetResourceValue(tf.ToString())
                                        };
                                        localSetting.Settings.Add(localValue);
                                    }
                                    
                                    break;
                                }
                            case EDescriptionGroup.Capitalization:
                                {
                                    if (Enum.TryParse(value.Value, out ECapitalization c))
                                    {
                                        var localValue = new DefinedTermSettingValue
                                        {
                                            Description = ResourceHelper.GetResourceValue(description.ToString()),
                                            Value = ResourceHelper.GetResourceValue(c.ToString())
                                        };
                                        localSetting.Settings.Add(localValue);
                                    }
                                    break;
                                }
                            // Surrounding text is user text rather than an enum name, so only its
                            // Description is localized and Value is kept verbatim.
                            case EDescriptionGroup.PrecedingText:
                            case EDescriptionGroup.FollowingText:
                                {
                                    var localValue = new DefinedTermSettingValue
                                    {
                                        Description = ResourceHelper.GetResourceValue(description.ToString()),
                                        Value = value.Value
                                    };
                                    localSetting.Settings.Add(localValue);
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }

                // A setting is kept even when none of its values survive, leaving it with an empty
                // Settings list.
                localDefinedTermSettings.Add(localSetting);
            }

            return localDefinedTermSettings;
        }

        #region Private Methods
        /// <summary>
        /// Each preceding-text value becomes one entry holding two text parts, the value as
        /// Preceding and an empty Following, so every entry carries both slots.
        /// </summary>
        private static List<DefinedTermFormatTotalText> BuildPrecedingText(List<DefinedTermSettingValue> settings)
        {
            var result = new List<DefinedTermFormatTotalText>();

            foreach (var setting in settings)
            {
                // Example: a preceding value "see" gives Text = [Preceding "see", Following ""].
                var preceding = setting.Value;
                var following = string.Empty;

                var formatdText = new DefinedTermFormatTotalText();
                formatdText.Text = new List<DefinedTermFormatText> { };
                formatdText.Text.Add(new DefinedTermFormatText { TextType = ETextType.Preceding, Text = preceding });
                formatdText.Text.Add(new DefinedTermFormatText { TextType = ETextType.Following, Text = following });

                result.Add(formatdText);
            }

            return result;
        }

        /// <summary>
        /// Mirror of BuildPrecedingText: the value becomes the Following part and Preceding is
        /// empty, with the Following part listed first.
        /// </summary>
        private static List<DefinedTermFormatTotalText> BuildFollowingText(List<DefinedTermSettingValue> settings)
        {
            var result = new List<DefinedTermFormatTotalText>();

            foreach (var setting in settings)
            {
                // Example: a following value "below" gives Text = [Following "below", Preceding
                // ""].
                var following = setting.Value;
                var preceding = string.Empty;

                var formatdText = new DefinedTermFormatTotalText();
                formatdText.Text = new List<DefinedTermFormatText> { };
                formatdText.Text.Add(new DefinedTermFormatText { TextType = ETextType.Following, Text = following });
                formatdText.Text.Add(new DefinedTermFormatText { TextType = ETextType.Preceding, Text = preceding });

                result.Add(formatdText);
            }

            return result;
        }
        #endregion
    }
}
