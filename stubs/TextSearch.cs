// Stand-in for the outside PDF engine's text search helpers: word splitting, separators and word comparers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Pdf.Native {
    public static class PdfTextUtils {
        public static IList<string> PrepareStringForTextSearch(string text) {
            return (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
        // Punctuation and symbols separate words.
        public static bool IsSeparator(string symbol) {
            return !string.IsNullOrEmpty(symbol) && symbol.All(c => char.IsPunctuation(c) || char.IsSymbol(c));
        }
    }

    public abstract class PdfTextSearchComparer {
        protected PdfTextSearchComparer(StringComparison comparison) {
            Comparison = comparison;
        }
        protected StringComparison Comparison { get; }
        public abstract bool Compare(IList<string> searchWords, IList<string> words);
    }

    // Every search word must equal its page word.
    public class PdfTextSearchWholeWordsTextComparer : PdfTextSearchComparer {
        public PdfTextSearchWholeWordsTextComparer(StringComparison comparison) : base(comparison) { }
        public override bool Compare(IList<string> searchWords, IList<string> words) {
            return searchWords.Count == words.Count && searchWords.Zip(words).All(pair => string.Equals(pair.First, pair.Second, Comparison));
        }
    }

    // Of several words, the first ends its page word, the middle ones equal theirs and the last starts its own.
    public class PdfTextSearchGenericComparer : PdfTextSearchComparer {
        public PdfTextSearchGenericComparer(StringComparison comparison) : base(comparison) { }
        public override bool Compare(IList<string> searchWords, IList<string> words) {
            int count = searchWords.Count;
            if(count == 0 || count != words.Count)
                return false;
            if(count == 1)
                return words[0].Contains(searchWords[0], Comparison);
            for(int i = 1; i < count - 1; i++)
                if(!string.Equals(searchWords[i], words[i], Comparison))
                    return false;
            return words[0].EndsWith(searchWords[0], Comparison) && words[count - 1].StartsWith(searchWords[count - 1], Comparison);
        }
    }
}
