/*
 * Contract for a source of Word application events: selection changes, formatting, clipboard and
 * undo shortcuts, key presses and opened windows. Some events carry ApplicationEventArgs and
 * others plain EventArgs. Connect, Disconnect and Reconnect manage the link to the application,
 * and Disconnect defaults to a partial disconnect. BlockRaisingEvents, UnblockRaisingEvents and
 * IsIgnoreEvents control notification separately from that link. The source is IDisposable.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    public interface IApplicationEvents : IDisposable
    {
        bool IsIgnoreEvents { get; set; }

        event EventHandler<ApplicationEventArgs> SelectionChanged;
        event EventHandler<ApplicationEventArgs> TextFormatted;
        event EventHandler DragAndDropOccured;
        event EventHandler CtrlVPressed;
        event EventHandler<ApplicationEventArgs> CtrlZPressed;
        event EventHandler<ApplicationEventArgs> CtrlYPressed;
        event EventHandler<ApplicationEventArgs> CtrlXPressed;
        event EventHandler CtrlAPressed;
        event EventHandler<ApplicationEventArgs> EnterKeyPressed;
        event EventHandler<ApplicationEventArgs> LiteralKeyDown;
        event EventHandler<ApplicationEventArgs> OtherKeyPressed;
        event EventHandler KeyPressedOutsideDocument;
        event EventHandler WindowOrPanelOpened;

        event EventHandler BreakingEventOccured;

        void Connect();

        void Disconnect(bool completeDisconnect = false);

        void Reconnect();

        void BlockRaisingEvents();

        void UnblockRaisingEvents();

        void Reset();
    }
}
