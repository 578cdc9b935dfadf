/*
 * Describes one entry in a marking menu: a title, the commands it can run and, optionally, the
 * Word bookmark it refers to. Each constructor fills a different set of commands and leaves the
 * rest null, so a command not set by the chosen constructor is simply absent for that entry.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.Extensions;
using System;
using System.Windows.Input;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
    public class MarkingChoice
    {
        public string Title { get; set; }
        public ICommand MarkSelectionByUserInDocumentCommand { get; private set; }
        public ICommand SelectMarkDocumentCommand { get; private set; }
        public ICommand MarkResultInDocumentCommand { get; private set; }
        public ICommand ResetResultInDocumentCommand { get; private set; }
        public ICommand DeleteBookmarkCommand { get; private set; }
        public Bookmark Bookmark { get; private set; }
        public bool IsEnabled
        {
            get
            {
                // IsEnabled is false when there is no bookmark, as with the first and third
                // constructors, and for bookmarks whose name begins with
                // BookmarkExtensions.StartBookmarkAuto.
                if (Bookmark == null)
                {
                    return false;
                }
                return !Bookmark.Name.StartsWith(BookmarkExtensions.StartBookmarkAuto);
            }
        }
        public MarkingChoice(string title, ICommand markDocumentCommand)
        {
            Title = title;
            MarkSelectionByUserInDocumentCommand = markDocumentCommand;
        }
        public MarkingChoice(
            string title,
            ICommand selectMarkDocumentCommand,
            ICommand deleteBookmarkCommand,
            Bookmark bookmark)
        {
            Title = title;
            SelectMarkDocumentCommand = selectMarkDocumentCommand;
            Bookmark = bookmark;
            DeleteBookmarkCommand = deleteBookmarkCommand;
        }
        public MarkingChoice(string title,
            ICommand markResultInDocumentCommand,
            ICommand resetResultInDocumentCommand)
        {
            Title = title;
            MarkResultInDocumentCommand = markResultInDocumentCommand;
            ResetResultInDocumentCommand = resetResultInDocumentCommand;
        }
    }
}
