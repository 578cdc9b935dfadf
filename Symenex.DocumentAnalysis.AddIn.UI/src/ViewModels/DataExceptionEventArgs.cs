/*
 * Carries a single message string with an event raised by the data source.
 */
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
  public class DataExceptionEventArgs : EventArgs
  {
    public DataExceptionEventArgs(string message)
    {
      Message = message;
    }

    public string Message { get; }
  }
}
