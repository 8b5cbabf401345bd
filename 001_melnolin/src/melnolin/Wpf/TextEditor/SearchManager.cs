/*
 * Finds every match of a pattern in an AvalonEdit editor, highlights them through a background
 * renderer, and moves the caret and selection between them. SearchAll must run first, because it
 * builds the renderer whose result collection SearchNext, SearchPrevious and ReplaceAll read.
 * FCurrentResult is the match that is selected now, and Replace writes over it. Each move goes
 * through UnfoldBySearchResult, which selects the match, opens any folds that hide it and scrolls
 * it into view. Close and CancelSearchAll clear the results and the current match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Search;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding; 

namespace melnolin.Wpf.TextEditor
{
    public class SearchManager
    {
        private string FSearchString = String.Empty;
        public string SearchString
        {
            get { return FSearchString; }
            set { FSearchString = value; }
        }

        private string FReplaceString = String.Empty;
        public string ReplaceString
        {
            get { return FReplaceString; }
            set { FReplaceString = value; }
        }

        private ICSharpCode.AvalonEdit.TextEditor FTextEditor;
        /// <summary>
        /// Stays set until Close or CancelSearchAll clears it, so a later SearchAll keeps this
        /// match instead of picking a new one.
        /// </summary>
        private SearchResult FCurrentResult;
        /// <summary>
        /// Replaced by every SearchAll call, and null until the first one, which makes the
        /// navigation and ReplaceAll methods do nothing.
        /// </summary>
        private SearchResultBackgroundRenderer FSearchRenderer;
        public SearchManager(ICSharpCode.AvalonEdit.TextEditor textEditor, SearchResultBackgroundRenderer searchRenderer)
        {
            FTextEditor = textEditor;
            FSearchRenderer = searchRenderer;
        }

        public void SearchNext()
        {
            SearchResult result;
            if (FSearchRenderer == null)
            {
                return;
            }
            // The +1 skips a match that starts at the caret. With matches at 3 and 10, a caret at
            // 3 goes to 10, and a caret at 10 finds nothing and wraps to 3.
            result = FSearchRenderer.CurrentResults.FindFirstSegmentWithStartAfter(FTextEditor.TextArea.Caret.Offset + 1);
            if (result == null)
            {
                result = FSearchRenderer.CurrentResults.FirstSegment;
            }
            if (result != null)
            {
                FCurrentResult = result;
                UnfoldBySearchResult(result);
            }
        }

        public void SearchPrevious()
        {
            SearchResult result;
            if (FSearchRenderer == null)
            {
                return;
            }
            // Finds the first match starting at or after the caret and then steps back one. With
            // matches at 3 and 10, a caret at 10 goes to 3, and a caret at 12, or at 3 or before,
            // falls through to the last match, 10.
            result = FSearchRenderer.CurrentResults.FindFirstSegmentWithStartAfter(FTextEditor.TextArea.Caret.Offset);
            if (result != null)
            {
                result = FSearchRenderer.CurrentResults.GetPreviousSegment(result);
            }
            if (result == null)
            {
                result = FSearchRenderer.CurrentResults.LastSegment;
            }
            if (result != null)
            {
                FCurrentResult = result;
                UnfoldBySearchResult(result);
            }
        }

        public void Replace()
        {
            if (FCurrentResult == null)
            {
                return;
            }
            FTextEditor.Document.Replace(FCurrentResult, FReplaceString);
        }

        public void ReplaceAll()
        {
            if (FSearchRenderer == null)
            {
                return;
            }
            if (FSearchRenderer.CurrentResults.Count < 1)
            {
                return;
            }
            // Takes a snapshot of the results before the document is edited.
            List<SearchResult> results = new List<SearchResult>();
            foreach (SearchResult result in FSearchRenderer.CurrentResults)
            {
                results.Add(result);
            }
            // Works from the end backwards, so a replacement that changes the text length never
            // moves the offsets of matches not yet replaced.
            for (int i = results.Count - 1; i >= 0; i--)
            {
                FTextEditor.Document.Replace(results[i], FReplaceString);
            }
        }

        /// <summary>
        /// Also detaches the renderer from the text view, so its highlights stop being drawn,
        /// whereas CancelSearchAll only empties them.
        /// </summary>
        public void Close(ICSharpCode.AvalonEdit.TextEditor textEditor, SearchResultBackgroundRenderer renderer)
        {
            if (renderer != null)
            {
                renderer.CurrentResults.Clear();
                FCurrentResult = null;
                textEditor.TextArea.TextView.BackgroundRenderers.Remove(renderer);
            }
        }

        public void CancelSearchAll(ICSharpCode.AvalonEdit.TextEditor textEditor, SearchResultBackgroundRenderer renderer)
        {
        	if (renderer != null)
            {
                renderer.CurrentResults.Clear();
                FCurrentResult = null;
            }
        }

        /// <summary>
        /// Uses case-insensitive, partial-word, non-regex matching.
        /// </summary>
        public SearchResultBackgroundRenderer SearchAll(ICSharpCode.AvalonEdit.TextEditor textEditor, string searchPattern)
        {
        	return SearchAll(textEditor, searchPattern, true, false, SearchMode.Normal);
        }

        public SearchResultBackgroundRenderer SearchAll(ICSharpCode.AvalonEdit.TextEditor textEditor, string searchPattern, bool ignoreCase, bool matchWholeWords, SearchMode mode)
        {
            TextArea textArea;
            ISearchStrategy strategy;
            int caretOffset;
            SearchResult currentResult;
            if (textEditor == null)
            {
                throw new ArgumentNullException("FindAllAndHighlight()");
            }
            if (String.IsNullOrEmpty(searchPattern))
            {
                return null;
            }
            textArea = textEditor.TextArea;
            // A fresh renderer is added on every call. Earlier ones stay in the view until Close
            // removes them.
            FSearchRenderer = new SearchResultBackgroundRenderer();
            FSearchRenderer.MarkerBrush = textEditor.Options.SearchMarkerBrush;

            textArea.TextView.BackgroundRenderers.Add(FSearchRenderer);

            strategy = SearchStrategyFactory.Create(searchPattern, ignoreCase, matchWholeWords, mode);
            caretOffset = textArea.Caret.Offset;
            foreach (ISearchResult item in strategy.FindAll(textArea.Document, 0, textArea.Document.TextLength))
            {
                currentResult = item as SearchResult;
                // Makes the first match at or after the caret current, but only when no match is
                // current already.
                if (FCurrentResult == null && currentResult.StartOffset >= caretOffset)
                {
                    FCurrentResult = currentResult;
                    UnfoldBySearchResult(currentResult);
                }
                FSearchRenderer.CurrentResults.Add(currentResult);
            }
            // Redraws the view so the new highlights appear at once.
            textArea.TextView.InvalidateLayer(KnownLayer.Selection);
            return FSearchRenderer;
        }

        /// <summary>
        /// Selects FCurrentResult but unfolds around result, so callers set FCurrentResult to the
        /// same match first.
        /// </summary>
        private void UnfoldBySearchResult(SearchResult result)
        {
            TextArea textArea;
            FoldingManager foldManager;
            if (result == null)
            {
                return;
            }
            if (FCurrentResult == null)
            {
                return;
            }
            textArea = FTextEditor.TextArea;
            textArea.Caret.Offset = FCurrentResult.StartOffset;
            textArea.Selection = Selection.Create(textArea, FCurrentResult.StartOffset, FCurrentResult.EndOffset);
            foldManager = textArea.GetService(typeof(FoldingManager)) as FoldingManager;
            if (foldManager != null)
            {
                // Unfolds every nested folding that holds the match start, not just the innermost
                // one.
                foreach (FoldingSection section in foldManager.GetFoldingsContaining(result.StartOffset))
                {
                    section.IsFolded = false;
                }
            }
            textArea.Caret.BringCaretToView();
            textArea.Caret.Show();
        }
    }
}
