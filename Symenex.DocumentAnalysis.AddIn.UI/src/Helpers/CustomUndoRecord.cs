/*
 * Wraps the Word edits made inside a using block in one named custom undo entry. The constructor
 * starts the record and Dispose ends it, both only when GetWordVersion is at least 14 and only if
 * this instance started the record. An instance created while another custom record is running
 * therefore leaves that record to its owner.
 */
using System;
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions;

namespace Symenex.DocumentAnalysis.AddIn.UI.Helpers
{
    public class CustomUndoRecord : IDisposable
    {
        private readonly Document _document;
        private readonly bool _isRecording;

        /// <summary>
        /// Static, so one SetPrefix call labels every later record; while unset it is null, which
        /// string concatenation treats as empty.
        /// </summary>
        private static string _prefix;
        public CustomUndoRecord(Document document, string undoRecordName)
        {
            _document = document;

            if (_document.GetWordVersion() >= 14 && !document.Application.UndoRecord.IsRecordingCustomRecord)
            {
                document.Application.UndoRecord
                    .StartCustomRecord(_prefix + undoRecordName);
                _isRecording = true;
            }
        }

        public static void SetPrefix(string prefix)
        {
            _prefix = prefix;
        }

        /// <summary>
        /// Cleans up Undo record if needed.
        /// </summary>
        public void Dispose()
        {
            if (_document.GetWordVersion() < 14)
                return;
            
            if (_isRecording)
            {
                _document.Application.UndoRecord.EndCustomRecord();
            }
        }
    }
}
