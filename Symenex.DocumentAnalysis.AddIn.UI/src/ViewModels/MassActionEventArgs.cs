/*
 * Carries a list of mass-action items together with the user action to apply to all of them.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
  public class MassActionEventArgs : EventArgs
  {
    public MassActionEventArgs(List<IMassActionItem> items, EUserAction action)
    {
      Items = items;
      Action = action;
    }

    public List<IMassActionItem> Items { get; set; }
    public EUserAction Action { get; set; }
  }
}
