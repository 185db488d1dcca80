/*
 * Splits a page's text fragments into words, with their on-page geometry, for text search. Parse
 * reads glyphs from a FormattedContentIterator and keeps a start cursor and the previous glyph's
 * cursor. Each time a word part ends, CreateWordPart turns that pair into a WordSegmentData with a
 * text span and rotated coordinates. A word closes on whitespace, on a separator character, on a
 * line change, or on a fragment change where HasSpace finds a gap; parts from touching fragments
 * join into one word.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Pdf.Drawing;
using DevExpress.Pdf.Native;
using DevExpress.Pdf.Native.Redaction;

#nullable enable
namespace DevExpress.Docs.Pdf.Internal
{
    /// <summary>
    /// Parser of <see cref="TextFragment"/>.
    /// </summary>
    public class TextFragmentsParser
    {
        readonly TextFragmentFormatter fragmentFormatter;
        readonly IList<TextFragment> textFragments;
        /// <summary>
        /// Largest gap in page units between a part's end and the next fragment's origin that still
        /// counts as touching, checked along and across the text.
        /// </summary>
        const float GAP_TOLERANCE = 2;

        /// <summary>
        /// Parse text fragments and return list of word data.
        /// </summary>
        /// <param name="textFragments">
        /// A <see cref="IList{TextFragment}"/> that specifies the text fragments.
        /// </param>
        /// <returns>
        /// A <see cref="IList{WordData}"/> with word data.
        /// </returns>
        public static IList<WordData> Parse(PdfProcessingBackend backend, IPdfExportFontProvider fontProvider, IList<TextFragment> textFragments)
        {
            TextFragmentsParser parser = new TextFragmentsParser(backend, fontProvider, textFragments);
            return parser.Parse();
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="TextFragmentsParser"/> class.
        /// </summary>
        /// <param name="textFragments">
        /// A <see cref="IList{TextFragment}"/> that specifies the text fragments.
        /// </param>
        TextFragmentsParser(PdfProcessingBackend backend, IPdfExportFontProvider fontProvider, IList<TextFragment> textFragments)
        {
            // A null list is treated as empty, so Parse then returns no words.
            this.textFragments = textFragments ?? [];
            fragmentFormatter = new(fontProvider, backend);
        }

        WordSegmentData CreateWordPart(FormattedContentCursor start, FormattedContentCursor end)
        {
            TextFragment fragment = textFragments[start.Fragment];
            double radian = fragment.RotationAngle * Math.PI / 180;
            double sin = Math.Sin(radian);
            double cos = Math.Cos(radian);

            // Start coordinates value
            float startLocation = fragment.Location.X + start.Symbol.Location;
            // Location plus this offset gives the rotated start x, fragment X + cos·location +
            // sin·baseline; BaseLine plus its offset below gives the rotated y the same way. At
            // angle 0 both offsets are 0.
            double startLocationOffsetX = fragment.Location.X + cos * start.Symbol.Location + sin * start.Symbol.BaseLine - startLocation;
            float startBaseLine = fragment.Location.Y + start.Symbol.BaseLine;
            double startBaseLineOffsetY = fragment.Location.Y + cos * start.Symbol.BaseLine + sin * start.Symbol.Location - startBaseLine;
            float descent = start.Symbol.Descent;

            // End coordinates value
            float endSize = end.Symbol.Location + end.Symbol.Size - start.Symbol.Location;

            // The span runs from the start glyph's offset through the end glyph's characters:
            // start offset 5 and end offset 6 with one character gives length 2. Size runs from
            // the start glyph's left edge to the end glyph's right edge, for example 16 + 4 − 10 =
            // 10.
            int searchOffset = start.Symbol.Offset >= 0 ? start.Symbol.Offset : 0;
            int searchLength = end.Symbol.Offset - searchOffset + end.Symbol.Unicode.Length;
            int lineIndex = end.Line;
            int max = fragment.Text.Length;
        
            // An empty or out-of-range span falls back to the fragment's whole text, which keeps
            // the Substring in WordSegmentData.Text within bounds.
            if (searchLength <= 0 || searchOffset < 0 || searchOffset + searchLength > max)
            {
                searchOffset = 0;
                searchLength = max;
            }

            return new WordSegmentData 
            {  
                Offset = searchOffset
                , Length = searchLength
                , Location = startLocation
                , LocationOffset = startLocationOffsetX
                , BaseLine = startBaseLine
                , BaseLineOffset = startBaseLineOffsetY
                , Descent = descent
                , Ascent = start.Symbol.Ascent
                , Size = endSize
                , TextFragment = fragment
                , LineIndex = lineIndex
            };
        }

        /// <summary>
        /// Tells whether the next fragment's origin is far from where the part ends, deciding
        /// whether text split across fragments forms one word or two.
        /// </summary>
        bool HasSpace(WordSegmentData segment, PointF location)
        {
            double deltaX, deltaY;
            if (Math.Abs(segment.TextFragment.RotationAngle) > 0.5)
            {
                double theta = segment.TextFragment.RotationAngle * Math.PI / 180;
                double sin = Math.Sin(theta);
                double cos = Math.Cos(theta);
                double x2 = segment.Location + segment.LocationOffset + segment.Size * cos;
                double y2 = segment.BaseLine + segment.BaseLineOffset + segment.Size * sin;
                deltaX = location.X - x2;
                deltaY = location.Y - y2;
                // The delta is rotated by minus the angle into the text's own frame, so deltaX
                // measures along the line and deltaY across it.
                double rotatedX = deltaX * cos + deltaY * sin;
                deltaY = -deltaX * sin + deltaY * cos;
                deltaX = rotatedX;
            }
            else
            {
                // Example: a part ends at x 50 on baseline 100 and the next fragment starts at
                // (51, 100), giving deltas 1 and 0, so the fragments join; at x 53 they split.
                // Because absolute values are taken, an overlap beyond 2 also counts as a gap.
                deltaX = location.X - (segment.Location + segment.LocationOffset + segment.Size);
                deltaY = segment.BaseLine + segment.BaseLineOffset - location.Y;
            }

            return Math.Abs(deltaY) > GAP_TOLERANCE || Math.Abs(deltaX) > GAP_TOLERANCE;
        }

        IList<WordData> Parse()
        {
            FormattedContentIterator iterator = new(textFragments, fragmentFormatter);
            List<WordData> resultList = [];
            List<WordSegmentData> currentWordParts = [];
            FormattedContentCursor startPosition = iterator.Cursor;
            FormattedContentCursor endPosition = iterator.Cursor;

            while (iterator.Next())
            {
                bool separator = false, separatorAdded = false;
                string symbol = iterator.Cursor.Symbol.Unicode;

                // A start fragment of -1 means no word is open, either at the beginning or after a
                // whitespace or separator glyph closed one.
                if (startPosition.Fragment < 0)
                {
                    startPosition = iterator.Cursor;
                    endPosition = iterator.Cursor;
                }

                // The previous glyph was the last of its fragment, so its part is closed and the
                // current glyph starts a new part of the same word, unless HasSpace finds a gap.
                if (endPosition.Fragment >= 0 && endPosition.Fragment < iterator.Cursor.Fragment)
                {
                    WordSegmentData wordPart = CreateWordPart(startPosition, endPosition);
                    currentWordParts.Add(wordPart);
                    startPosition = iterator.Cursor;
                    if (HasSpace(wordPart, textFragments[iterator.Cursor.Fragment].Location))
                        separator = true;
                }
                else if (endPosition.Fragment >= 0 && endPosition.Line < iterator.Cursor.Line)
                {
                    // A line change always ends the word, and the separator block below starts the
                    // next word at the current glyph.
                    currentWordParts.Add(CreateWordPart(startPosition, endPosition));
                    separator = true;
                }

                // A separator character is kept as the word's last glyph, while whitespace is left
                // out. A whitespace glyph that opens a word, such as the second of two spaces,
                // yields a blank word of its own.
                if (!separator && (string.IsNullOrWhiteSpace(symbol) || PdfTextUtils.IsSeparator(symbol)))
                {
                    currentWordParts.Add(CreateWordPart(startPosition, PdfTextUtils.IsSeparator(symbol) ? iterator.Cursor : endPosition));
                    separator = true;
                    separatorAdded = true;
                }

                if (separator)
                {
                    WordData wordData = new WordData
                    {
                        Text = string.Concat(currentWordParts.Select(p => p.Text)),
                        Segments = currentWordParts
                    };
                    resultList.Add(wordData);
                    currentWordParts = [];
                    // After a consumed whitespace or separator glyph no word is open; after a
                    // fragment or line break the current glyph begins the next word.
                    startPosition = separatorAdded ? new FormattedContentCursor(-1) : iterator.Cursor;
                }

                endPosition = iterator.Cursor;
            }

            // The word still open when the input ends is added too, so a page's last word can be found.
            if (startPosition.Fragment >= 0)
            {
                currentWordParts.Add(CreateWordPart(startPosition, endPosition));
                resultList.Add(new WordData
                {
                    Text = string.Concat(currentWordParts.Select(p => p.Text)),
                    Segments = currentWordParts
                });
            }
            return resultList;
        }
    }
}
