namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
	using Loggers;
	using Microsoft.Office.Interop.Word;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using AnalysisClient;

	/// <summary>
	/// Service to provide comment management and creation.
	/// </summary>
	/// <seealso cref="ICommentService" />
	[ExcludeFromCodeCoverage]
	public class CommentService : ICommentService
	{
		private readonly Document _document;
		private readonly IConfiguration _configuration;

		/// <summary>
		/// Initializes a new instance of the <see cref="CommentService"/> class.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="configuration">The configuration.</param>
		public CommentService(Document document, IConfiguration configuration)
		{
			_document = document;
			_configuration = configuration;
		}

		/// <summary>
		///     Adds comments.
		/// </summary>
		/// <param name="commentItems"></param>
		/// <param name="titleForTelemetry">The page name to report to telemetry</param>
		public void AddComments(List<ViewModels.ItemViewModel> commentItems, string titleForTelemetry)
		{
			// The property key is spelled "Tile" and telemetry consumers read it by that exact
			// key.
			var properties = new Dictionary<string, string>
			{
				{ "Tile", titleForTelemetry }
			};
			var metrics = new Dictionary<string, double>
			{
				{ "Item Count", commentItems.Count }
			};
			AddinLogger.Instance.RecordEvent("Comment", properties, metrics);
			// One undo record groups every inserted comment, so a single Undo removes them all.
			using (new Helpers.CustomUndoRecord(_document, Properties.Resources.InsertCommentsUndoText))
			{
				AddComments(commentItems);
			}
		}

		/// <summary>
		/// Removes the comments.
		/// </summary>
		/// <returns><c>true</c> if at least one comment is removed, <c>false</c> otherwise.</returns>
		public bool RemoveComments()
		{
			var isRemoved = false;

			// The undo record covers both insert and remove comments.
			using (new Helpers.CustomUndoRecord(_document, Properties.Resources.InsertRemoveCommentsUndoText))
			{
				// Walk backwards because deleting a comment renumbers the ones after it in the
				// 1-based Comments collection; going forwards would skip entries.
				for (var i = _document.Comments.Count; i > 0; i--)
				{
					var comment = _document.Comments[i];
					// Leading whitespace is trimmed so a comment still matches the prefix; only
					// comments that start with the prefix are removed, so other comments are kept.
					var text = comment.Range.Text?.TrimStart();
					if (!string.IsNullOrEmpty(text) && text.StartsWith(CommentPrefix))
					{
						comment.Delete();
						isRemoved = true;
					}
				}
			}

			return isRemoved;
		}

		/// <summary>
		/// Adds the comments.
		/// </summary>
		/// <param name="commentItems">The comment items.</param>
		private void AddComments(List<ViewModels.ItemViewModel> commentItems)
		{
			// A set of (item, source) pairs means a source listed twice under the same item yields
			// one comment.
			var sourceViewModels = new HashSet<Tuple<ViewModels.ItemViewModel, ViewModels.SourceViewModel>>();
			foreach (var itemViewModel in commentItems)
			{
				foreach (var sourceViewModel in itemViewModel.ChildrenFromCurrentDocument)
				{
					sourceViewModels.Add(new Tuple<ViewModels.ItemViewModel, ViewModels.SourceViewModel>(itemViewModel, sourceViewModel));
				}
			}

			// Create comments from bottom to top.
			foreach (var itemViewModelAndSourceViewModel in sourceViewModels.OrderByDescending(i => i.Item2.DocumentPoint)) 
			{
				CreateComment(itemViewModelAndSourceViewModel.Item1, itemViewModelAndSourceViewModel.Item2);
			}

			// Clear all selected items after comments are added.
			foreach (var itemViewModel in commentItems)
			{
				itemViewModel.IsSelected = false;
			}
		}

		/// <summary>
		/// Creates the comment.
		/// </summary>
		/// <param name="itemViewModel">The item view model.</param>
		/// <param name="sourceViewModel">The source view model.</param>
		private void CreateComment(ViewModels.ItemViewModel itemViewModel, ViewModels.SourceViewModel sourceViewModel)
		{
			// Comments are only added to main-body text that lies outside any content control or
			// inside a rich-text one; anything else is skipped.
			var range = sourceViewModel.LazyRange.Range;
			if (range != null && range.StoryType == WdStoryType.wdMainTextStory)
			{
				if (range.ParentContentControl == null ||
					range.ParentContentControl.Type == WdContentControlType.wdContentControlRichText)
				{
					object objectCommentText = BuildCommentText(itemViewModel);

					if (CanCommentBeAdded(range, objectCommentText))
					{
						var pointStart = sourceViewModel.LazyRange.StartPoint;
						var pointEnd = sourceViewModel.LazyRange.EndPoint;
						// Paragraph ranges are refreshed before the document changes so the
						// dashboard ranges stay in line with it.
						FixService.EnsureRanges(itemViewModel.Dashboard, pointStart.ParagraphStory, pointStart.ParagraphIndex, pointEnd.ParagraphIndex);
						_document.Comments.Add(range, ref objectCommentText);
					}
				}
			}
		}

		/// <summary>
		/// Can add comment.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <param name="objectCommentText">The object comment text.</param>
		/// 
		/// <returns>True if this comment can be added to the range.</returns>
		private bool CanCommentBeAdded(Range range, object objectCommentText)
		{
			// Returns false when the range, grown to the end of its matching text, already has a
			// comment with the same text, ignoring case. This keeps repeated runs from adding
			// duplicates.
			var canBeAdded = true;

			int originalEnd = range.End;

			// Extend the range.
			string originalText = range.Text;
			if (!string.IsNullOrEmpty(originalText))
			{
				bool rangeWasExtended = false;
				// Grows the end while Text stays the same, so positions that add no visible text
				// are included. The loop stops one step past that point, and the step back below
				// undoes it.
				while (originalText == range.Text && range.End < _document.Content.End)
				{
					range.End++;
					rangeWasExtended = true;
				}

				// We should undo last change if the range was extended.
				if (rangeWasExtended)
				{
					range.End--;
				}
			}

			if (range.Comments?.Count > 0)
			{
				for (int i = 1; i <= range.Comments.Count; i++)
				{
					var comment = range.Comments[i];
					// Word stores paragraph breaks in comments as "\r", so they are turned into
					// Environment.NewLine to match the text from BuildCommentText.
					var commentText = comment.Range?.Text?.Replace("\r", Environment.NewLine);
					if (!string.IsNullOrEmpty(commentText) &&
						string.Equals(commentText, (string)objectCommentText, StringComparison.OrdinalIgnoreCase))
					{
						// A comment range contains the same text and comment as the current comment.
						canBeAdded = false;
						break;
					}
				}
			}

			// The range passed in belongs to the caller, so its end is put back whatever happened
			// above.
			range.End = originalEnd;
			return canBeAdded;
		}

		/// <summary>
		/// Builds the comment text.
		/// </summary>
		/// <param name="itemViewModel">The item view model.</param>
		/// <returns>Comment text string.</returns>
		private string BuildCommentText(ViewModels.ItemViewModel itemViewModel)
		{
			// The prefix comes first so RemoveComments can find the comment later; changing its
			// position or text leaves older comments that it will not remove.
			return CommentPrefix + itemViewModel.GroupName + Environment.NewLine + itemViewModel.Message;
		}

		/// <summary>
		/// Gets the comment prefix.
		/// </summary>
		/// <value>The comment prefix.</value>
		private string CommentPrefix
		{
			get
			{
				return _configuration.Product == Licensing.SymenexProduct.CC
					? Properties.Resources.CommentPrefixCC
					: Properties.Resources.CommentPrefixLC;
			}
		}
	}
}
