// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// searches match through System.Text.RegularExpressions; the results are kept, not drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Search
{
    /// <summary>
    /// AvalonEdit also has a Wildcard mode, missing here.
    /// </summary>
    public enum SearchMode
    {
        Normal,
        RegEx
    }

    public interface ISearchResult : ISegment
    {
    }

    public class SearchResult : TextSegment, ISearchResult
    {
    }

    public interface ISearchStrategy
    {
        IEnumerable<ISearchResult> FindAll(TextDocument document, int offset, int length);
    }

    public static class SearchStrategyFactory
    {
        public static ISearchStrategy Create(string searchPattern, bool ignoreCase, bool matchWholeWords, SearchMode mode)
        {
            string pattern = mode == SearchMode.RegEx ? searchPattern : Regex.Escape(searchPattern);
            if (matchWholeWords)
                pattern = @"\b" + pattern + @"\b";
            // A bad pattern throws Regex's ArgumentException, not AvalonEdit's
            // SearchPatternException, and without Multiline ^ and $ match only at the text's ends.
            return new RegexSearchStrategy(new Regex(pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
        }
    }

    internal class RegexSearchStrategy : ISearchStrategy
    {
        private readonly Regex FRegex;

        public RegexSearchStrategy(Regex regex)
        {
            FRegex = regex;
        }

        public IEnumerable<ISearchResult> FindAll(TextDocument document, int offset, int length)
        {
            for (Match match = FRegex.Match(document.Text, offset, length); match.Success; match = match.NextMatch())
                yield return new SearchResult { StartOffset = match.Index, Length = match.Length };
        }
    }

    public class SearchResultBackgroundRenderer : IBackgroundRenderer
    {
        public TextSegmentCollection<SearchResult> CurrentResults { get; } = new TextSegmentCollection<SearchResult>();

        public Brush MarkerBrush { get; set; }
    }
}
