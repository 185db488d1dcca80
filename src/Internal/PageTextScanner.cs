using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Docs.Pdf.Internal;
using DevExpress.Docs.Pdf.Internal.Widgets;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Utils;

namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Text scanner for page
    /// </summary>
    public class PageTextScanner
    {
        readonly Page page;
        readonly int pageIndex;
        int currentWordPosition;
        readonly IList<string> searchWords;
        readonly PdfTextSearchComparer comparer;
        readonly IPdfExportFontProvider fontProvider;
        readonly PdfProcessingBackend backend;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageTextScanner"/> class.
        /// </summary>
        /// <param name="backend">
        /// A <see cref="PdfProcessingBackend"/> that specifies the PDF processing backend.
        /// </param>
        /// <param name="fontProvider">
        /// A <see cref="IPdfExportFontProvider"/> that specifies the font provider for the New Document.
        /// </param>
        /// <param name="page">
        /// A <see cref="Page"/> that specifies the page to be scanned.
        /// </param>
        /// <param name="pageIndex">
        /// A <see cref="int"/> that specifies the index of the scanned page.
        /// </param>
        /// <param name="searchText">
        /// A <see cref="string"/> that specifies the search text.
        /// </param>
        /// <param name="options">
        /// A <see cref="TextSearchOptions"/> that specifies the options for text search.
        /// </param>
        public PageTextScanner(PdfProcessingBackend backend, IPdfExportFontProvider fontProvider, Page page, int pageIndex, string searchText, TextSearchOptions options)
        {
            this.fontProvider = fontProvider;
            this.backend = backend;
            this.page = page;
            this.pageIndex = pageIndex;
            searchWords = PdfTextUtils.PrepareStringForTextSearch(searchText);
            StringComparison stringComparison = options.MatchCase 
                                                ? StringComparison.InvariantCulture 
                                                : StringComparison.InvariantCultureIgnoreCase;
            comparer = options.WholeWordOnly
                       ? new PdfTextSearchWholeWordsTextComparer(stringComparison)
                       : new PdfTextSearchGenericComparer(stringComparison);
        }

        /// <summary>
        /// Words are parsed once per page and stored on the page. A scanner that finds an existing
        /// cache keeps its own word position, which starts at 0.
        /// </summary>
        void EnsureCache()
        {
            if (page.TextScannerCache is null)
            {
                IList<WordData> words = Parse();
                page.TextScannerCache = new(words);
                currentWordPosition = 0;
            }
        }

        /// <summary>
        /// Parses the page and returns a list of words with their corresponding segments.
        /// </summary>
        /// <returns>
        /// A <see cref="IList{WordData}"/> containing the parsed words.
        /// </returns>
        public IList<WordData> Parse()
        {
            return TextFragmentsParser.Parse(backend, fontProvider, page.Elements.FindAll(e => e is TextFragment).ConvertAll(e => (TextFragment)e));
        }

        /// <summary>
        /// Finds the next occurrence of the search text in the page and returns a <see cref="TextSearchResult"/> object with the found result.
        /// </summary>
        /// <returns>
        /// A <see cref="TextSearchResult"/> representing the next search result.
        /// </returns>
        public TextSearchResult Next()
        {
            EnsureCache();
            PageTextScannerCache? cache = page.TextScannerCache;

            // An empty search text or a page with no words always returns NotFound, and the word
            // position is not reset.
            if (searchWords.Count == 0 || cache?.Words is null || cache.Words.Count == 0)
                return TextSearchResult.NotFound();

            IList<WordData>? words = cache?.Words;
            
            // The scan resumes after the previous match, so repeated calls return matches in
            // order. Matches that overlap the previous one are not reported.
            for (int i = currentWordPosition; i < words.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(words[i].Text))
                    continue;

                if (TryMatchSequence(cache!, i, searchWords, out IReadOnlyList<WordSegmentData> matchedParts, out int nextWordIndex))
                {
                    // The next scan starts past the matched words and the whitespace words between them.
                    currentWordPosition = nextWordIndex;
                    return TextSearchResult.Found(string.Join(string.Empty, searchWords), pageIndex, CalculateSearchResultParts(matchedParts));
                }
            }

            // Reaching the end resets the position, so the call after a NotFound starts again from
            // the first word.
            currentWordPosition = 0;
            return TextSearchResult.NotFound();
        }

        /// <summary>
        /// Consecutive segments that share a line and fragment are merged into one rectangle. A
        /// match that crosses lines or fragments therefore produces several result parts.
        /// </summary>
        IReadOnlyList<TextSearchResultPart> CalculateSearchResultParts(IReadOnlyList<WordSegmentData> wordParts)
        {
            List<TextSearchResultPart> parts = new();
            int currentLine = -1;
            TextFragment? currentFragment = null;
            List<WordSegmentData> currentWord = [];

            for (int index = 0; index < wordParts.Count; index++)
            {
                WordSegmentData item = wordParts[index];
                bool sameWord = currentLine == item.LineIndex && currentFragment == item.TextFragment;
                if (sameWord)
                {
                    currentWord.Add(item);
                }
                else
                {
                    if (currentWord.Count > 0)
                    {
                        parts.Add(CreateResultPart(currentWord[0], currentWord[currentWord.Count - 1]));
                    }

                    currentWord = [];
                    currentWord.Add(item);
                }

                currentLine = item.LineIndex;
                currentFragment = item.TextFragment;
            }

            if (currentWord.Count > 0)
            {
                parts.Add(CreateResultPart(currentWord[0], currentWord[currentWord.Count - 1]));
            }

            return parts;
        }

        TextSearchResultPart CreateResultPart(WordSegmentData first, WordSegmentData last)
        {
            float x = (float)(first.Location + first.LocationOffset);
            float y = (float)(first.BaseLine + first.BaseLineOffset);
            float width = (float)(last.Location + last.Size - first.Location);
            // The rectangle's corner sits at baseline plus descent and its height is ascent minus
            // descent. For example, ascent 8 and descent -2 give a corner 2 below the baseline and
            // a height of 10.
            OrientedRectangle rectangle = new(new PointF(x, y + (float)first.Descent),
                width, 
                (float)(first.Ascent - first.Descent), 
                new PointF(x, y), 
                first.TextFragment.RotationAngle);
            // The length runs from the start of the first segment to the end of the last. For
            // example, offsets 3 and 9 with a last length of 2 give a length of 8.
            return new(first.Offset, last.Offset + last.Length - first.Offset, rectangle, first.TextFragment);
        }

        /// <summary>
        /// Whitespace words are skipped without using up a search word, so one search word is
        /// matched to each non-blank word in order. currentIndex ends past the last word matched.
        /// </summary>
        bool TryMatchSequence(PageTextScannerCache cache, int wordIndex, IList<string> searchWords, out IReadOnlyList<WordSegmentData> matchedParts, out int currentIndex)
        {
            List<WordSegmentData> matchedList = [];
            matchedParts = matchedList;
            currentIndex = wordIndex;
            List<string> words = new(searchWords.Count);

            for (int j = 0; j < searchWords.Count; j++)
            {
                if (currentIndex >= cache.Words.Count)
                    return false;

                WordData word = cache.Words[currentIndex];

                if (string.IsNullOrWhiteSpace(word.Text))
                {
                    j--;
                    currentIndex++;
                    continue;
                }

                // Each page word is normalized the same way as the search text. Only its first
                // token is compared, and an empty result becomes an empty string.
                words.Add(PdfTextUtils.PrepareStringForTextSearch(word.Text).FirstOrDefault() ?? string.Empty);
                matchedList.AddRange(word.Segments);
                currentIndex++;
            }

            return comparer.Compare(searchWords, words);
        }
    }
}
