using System;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>The Shepard's signals a citation can carry (SignalListData.ShepardsSignal, CitationData.Signal).</summary>
    public enum CitationSignal
    {
        None = 0,
        Positive,
        Neutral,
        Caution,
        Questioned,
        Warning,
        CitingReferences,
        RequestJudgmentHistory
    }
}

namespace Telbeno.Zalsatia.Manager
{
    using Telbeno.ZALSATIA.Manager.Client;

    /// <summary>Picture and title shown for a Shepard's signal in the document.</summary>
    public static class SignalList
    {
        /// <summary>Image path relative to the Telbeno folder; empty for no or unknown signal.</summary>
        public static string GetImageLocation(int signal)
        {
            return signal != 0 && Enum.IsDefined(typeof(CitationSignal), signal) ? @"Images\Signals\" + (CitationSignal)signal + ".png" : string.Empty;
        }

        /// <summary>True for the signals that are not negative (positive, neutral, citing references).</summary>
        public static bool IsSignalPositive(int signal)
        {
            return signal == (int)CitationSignal.Positive || signal == (int)CitationSignal.Neutral || signal == (int)CitationSignal.CitingReferences;
        }

        public static string GetTitle(int signal)
        {
            return Enum.IsDefined(typeof(CitationSignal), signal) ? "Shepard's Signal: " + (CitationSignal)signal : string.Empty;
        }
    }
}
