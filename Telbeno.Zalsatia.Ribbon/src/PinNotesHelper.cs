using System;
using Microsoft.Win32;

namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>Which of Outlook and the add-in's Outlook part are on this machine.</summary>
    public enum OutlookTelbenoStatus
    {
        None,
        TelbenoPresent,
        OutlookPresent,
        OutlookAndTelbenoPresent
    }

    /// <summary>
    /// Pinned items are shared through Outlook, so the Share backstage tab is built only when both
    /// Outlook and the add-in's Outlook part are installed.
    /// </summary>
    public static class PinNotesHelper
    {
        /// <summary>Outlook: its COM class is registered; the add-in's Outlook part: the "Telbeno.Zalsatia.Outlook" COM class is registered.</summary>
        public static OutlookTelbenoStatus CheckIfOutlookAndZalsatiaExist()
        {
            bool outlook = Registry.ClassesRoot.OpenSubKey("Outlook.Application") != null;
            bool telbeno = Registry.ClassesRoot.OpenSubKey("Telbeno.Zalsatia.Outlook") != null;
            if (outlook && telbeno)
            {
                return OutlookTelbenoStatus.OutlookAndTelbenoPresent;
            }
            return outlook ? OutlookTelbenoStatus.OutlookPresent : (telbeno ? OutlookTelbenoStatus.TelbenoPresent : OutlookTelbenoStatus.None);
        }
    }
}
