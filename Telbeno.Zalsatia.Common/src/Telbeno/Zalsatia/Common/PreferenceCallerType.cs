namespace Telbeno.Zalsatia.Common
{
    /// <summary>PreferenceCallerType: the values the callers use.</summary>
    public enum PreferenceCallerType
    {
        /// <summary>
        /// None is the zero value, so an unset field reads as None. Word and Outlook here are
        /// distinct from the same names in OfficeAppType.
        /// </summary>
        None,
        ZalsatiaRibbon,
        CiteTabWithCitationList,
        CiteTabPracticeAdvice,
        CiteTabForms,
        OutlookPreferences,
        PreferencesPPT,
        Preferences,
        Word,
        Outlook,
        searchMenu,
        Search_SideToggle_Opened_From_LxNx_Menu,
        DefaultCall,
        Manual,
        InitialStart,
        Auto,
        SuggestPreferences,
        Startup,
        InstallationWizard,
        Bookmark,
        AnalyzeSetting,
        AnalyzeCheckQuotes,
        FormsPreference,
        Analyze,
        AnalysisSetting,
        AuthoritiesSettings,
        Automatic
    }
}
