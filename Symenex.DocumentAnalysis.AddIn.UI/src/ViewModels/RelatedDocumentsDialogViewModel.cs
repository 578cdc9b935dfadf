/*
 * Dialog for choosing which open documents are related to the current one. Each open document
 * becomes a row, preselected when its name is already in the data's related list. OK starts an
 * analysis only when the selection differs from that list. After that, the dialog waits for
 * AnalysisRequestSent to close it or CorruptedRelatedDocument to flag a row, through weak
 * subscriptions made just before Analyze.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
  public class RelatedDocumentsDialogViewModel : WindowViewModel
  {
    private readonly IData _data;
    private string _validationMessage;

    public RelatedDocumentsDialogViewModel(IData data)
    {
      _data = data;
      Items = new List<RelatedDocumentViewModel>();
      foreach (var openDocumentsName in data.GetOpenDocumentsNames())
      {
        var relatedDocumentViewModel = new RelatedDocumentViewModel(openDocumentsName);
        relatedDocumentViewModel.IsSelected = data.RelatedDocumentsNames.Contains(openDocumentsName);
        Items.Add(relatedDocumentViewModel);
      }

      // Lets the view show the no-documents text when nothing is open.
      IsNoDocumentsToSelect = Items.Count == 0;
      CancelCommand = new DelegateCommand(RequestClose);
      // CanOk gates OK and also updates ValidationMessage as a side effect.
      OkCommand = new DelegateCommand(OkClicked, CanOk);
      HelpCommand = new DelegateCommand(HelpClicked);
    }

    public ICommand CancelCommand { get; private set; }
    public ICommand OkCommand { get; private set; }
    public ICommand HelpCommand { get; private set; }

    public List<RelatedDocumentViewModel> Items { get; set; }

    public bool IsNoDocumentsToSelect { get; set; }

    public string Title
    {
      get { return Properties.Resources.RelatedDocumentsDialogTitle; }
    }

    public string CancelButtonText
    {
      get { return Properties.Resources.RelatedDocumentsDialogCancelButton; }
    }

    public string OkButtonText
    {
      get { return Properties.Resources.RelatedDocumentsDialogOkButton; }
    }

    public string NoDocumentsText
    {
      get { return Properties.Resources.RelatedDocumentsDialogNoDocuments; }
    }

    public string HelpText
    {
      get { return Properties.Resources.RelatedDocumentsDialogHelpText; }
    }

    public string ValidationMessage
    {
      get { return _validationMessage;}
      set
      {
        if (value == _validationMessage)
        {
          return;
        }

        _validationMessage = value;
        OnPropertyChanged("ValidationMessage");
      }
    }
    /// <summary>
    /// Weak handlers stop the data object from keeping the dialog alive. They are added only when
    /// an analysis is started.
    /// </summary>
    private void SubscribeEvents()
    {
      WeakEventManager<IData, DataExceptionEventArgs>.AddHandler(_data, "CorruptedRelatedDocument", DataOnCorruptedRelatedDocument);
      WeakEventManager<IData, EventArgs>.AddHandler(_data, "AnalysisRequestSent", DataOnAnalysisRequestSent);      
    }

    private void UnSubscribeEvents()
    {
      WeakEventManager<IData, DataExceptionEventArgs>.RemoveHandler(_data, "CorruptedRelatedDocument", DataOnCorruptedRelatedDocument);
      WeakEventManager<IData, EventArgs>.RemoveHandler(_data, "AnalysisRequestSent", DataOnAnalysisRequestSent);
    }

    private void DataOnAnalysisRequestSent(object sender, EventArgs e)
    {
      // Unsubscribing first means one analysis results in at most one reaction.
      UnSubscribeEvents();
      RequestClose();
    }

    /// <summary>
    /// The dialog stays open here: the row is deselected and marked corrupted so the user can retry
    /// without it.
    /// </summary>
    private void DataOnCorruptedRelatedDocument(object sender, DataExceptionEventArgs e)
    {
      UnSubscribeEvents();
      var corruptedDocumentFullName = e.Message;
      var corruptedDocument = Items.FirstOrDefault(x => x.FullName == corruptedDocumentFullName);
      if (corruptedDocument != null)
      {
        corruptedDocument.IsSelected = false;
        corruptedDocument.IsCorrupted = true;
      }

      // Keeps the text after the last backslash, for example "C:\Docs\Plan.docx" gives
      // "Plan.docx".
      var documentName = corruptedDocumentFullName.Split('\\').Last();
      var message = String.Format(Resources.ErrorMessageCorruptedRelatedDocument, documentName);
      ShowWarningDialog(message);
    }

    private bool CanOk()
    {
      ValidationMessage = string.Empty;
      // Up to 15 selected rows are allowed; selecting 16 disables OK and shows the limit message.
      if (Items.Count(x => x.IsSelected) > 15)
      {
        ValidationMessage = Properties.Resources.RelatedDocumentsDialogLimitMessage;
        return false;
      }

      return true;
    }

    private void OkClicked()
    {
      var analyze = false;
      var selectedItems = new List<string>();
      // With no rows, the selection stays empty and the dialog simply closes.
      if (Items.Count > 0)
      {
        selectedItems = Items.Where(x => x.IsSelected).Select(x => x.FullName).ToList();
        // A different count always triggers analysis, including deselecting everything.
        // Deselecting all sends Analyze an empty list.
        if (selectedItems.Count() != _data.RelatedDocumentsNames.Count)
        {
          analyze = true;
        }
        else if (selectedItems.Any() && selectedItems.Except(_data.RelatedDocumentsNames).Any())
        {
          analyze = true;
        }
      }

      if (analyze)
      {
        SubscribeEvents();
        _data.Analyze(AnalysisInitiatingAction.RelatedDocuments, selectedItems);
      }
      else
      {
        RequestClose();
      }
    }

    private void HelpClicked()
    {
      // Opens the configured help address through the shell.
      Process.Start(Configuration.RelatedDocumentHelpUrl);
    }
  }
}
