namespace Symenex.DocumentAnalysis.AddIn.UI.LiveLink
{
    /// <summary>
    /// Connecting and disconnecting: Word's selection-change event is attached on every Connect,
    /// the keyboard and mouse hooks only on the first one after a complete disconnect.
    /// </summary>
    public partial class WordApplicationEvents
    {
        public void Connect()
        {
            lock (_eventsLock)
            {
                if (_isConnectedToEvents)
                    return;

                _word.WindowSelectionChange += _wdEvents2_OnWindowSelectionChange;
                if (_isFirstTimeConnection)
                {
                    ConnectKeyboardAndMouseEvents();
                    _isFirstTimeConnection = false;
                }

                _isConnectedToEvents = true;
            }
        }

        /// <summary>
        /// A plain disconnect only detaches the Word event and leaves the hooks in place (the
        /// owner unsubscribes from the key events before disconnecting); a complete one also
        /// removes the hooks.
        /// </summary>
        public void Disconnect(bool completeDisconnect = false)
        {
            lock (_eventsLock)
            {
                if (_isConnectedToEvents)
                {
                    _word.WindowSelectionChange -= _wdEvents2_OnWindowSelectionChange;
                    _isConnectedToEvents = false;
                }

                if (completeDisconnect && !_isFirstTimeConnection)
                {
                    DisconnectKeyboardAndMouseEvents();
                    _isFirstTimeConnection = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // From the finalizer only the native hooks are removed; Word's COM object is left alone.
            if (disposing)
                Disconnect(true);
            else if (!_isFirstTimeConnection)
                DisconnectKeyboardAndMouseEvents();

            _disposed = true;
        }
    }
}
