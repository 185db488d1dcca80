// Stand-in for the outside drawing library's line formatter: lines split at breaks, one glyph per character.
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Drawing.Internal.Fonts {
    public enum DXKerningMode { None = 0, Normal = 1 }

    public class DXLineFormatterOptions { }

    public interface IDXLineFormatterFont {
        float Ascent { get; }
        float Descent { get; }
        DXGlyph GetGlyph(int unicode);
    }

    public readonly struct DXGlyph {
        public DXGlyph(ushort index, float advance) {
            Index = index;
            Advance = advance;
        }
        public ushort Index { get; }
        public float Advance { get; }
    }

    public readonly struct DXClusterText {
        readonly string text;
        public DXClusterText(string text, int baseStartIndex, int baseLength) {
            this.text = text;
            BaseStartIndex = baseStartIndex;
            BaseLength = baseLength;
        }
        public int BaseStartIndex { get; }
        public int BaseLength { get; }
        public string GetText() => text.Substring(BaseStartIndex, BaseLength);
    }

    public class DXCluster {
        public DXCluster(DXClusterText text, DXGlyph glyph) {
            Text = text;
            Glyphs = new[] { glyph };
        }
        public DXClusterText Text { get; }
        public IReadOnlyList<DXGlyph> Glyphs { get; }
    }

    public class DXClusterRun {
        public DXClusterRun(IReadOnlyList<DXCluster> clusters) {
            Clusters = clusters;
        }
        public IReadOnlyList<DXCluster> Clusters { get; }
    }

    // One run per line; indexes are positions in the formatted text.
    public class DXTextLine : IEnumerable<DXClusterRun> {
        readonly DXClusterRun run;
        readonly float width;
        internal DXTextLine(string text, int start, int end, IDXLineFormatterFont font, bool measureTrailingSpaces) {
            var clusters = new List<DXCluster>();
            float trailingSpaces = 0;
            for(int i = start; i < end; i++) {
                int length = i + 1 < end && char.IsSurrogatePair(text[i], text[i + 1]) ? 2 : 1;
                DXGlyph glyph = font.GetGlyph(char.ConvertToUtf32(text, i));
                clusters.Add(new DXCluster(new DXClusterText(text, i, length), glyph));
                width += glyph.Advance;
                trailingSpaces = char.IsWhiteSpace(text[i]) ? trailingSpaces + glyph.Advance : 0;
                i += length - 1;
            }
            if(!measureTrailingSpaces)
                width -= trailingSpaces;
            run = new DXClusterRun(clusters);
        }
        public float GetWidth() => width;
        public IEnumerator<DXClusterRun> GetEnumerator() => ((IEnumerable<DXClusterRun>)new[] { run }).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DXLineFormatter {
        // Text keeps its logical order, with no kerning.
        public static IList<DXTextLine> FormatLines(string text, DXLineFormatterOptions options, IDXLineFormatterFont font, DXStringFormat format, DXKerningMode kerningMode = DXKerningMode.Normal) {
            bool measureTrailingSpaces = format != null && format.FormatFlags.HasFlag(DXStringFormatFlags.MeasureTrailingSpaces);
            var lines = new List<DXTextLine>();
            int start = 0;
            for(int i = 0; i <= text.Length; i++) {
                if(i < text.Length && text[i] != '\r' && text[i] != '\n' && text[i] != '\u2029')
                    continue;
                lines.Add(new DXTextLine(text, start, i, font, measureTrailingSpaces));
                if(i + 1 < text.Length && text[i] == '\r' && text[i + 1] == '\n')
                    i++;
                start = i + 1;
            }
            return lines;
        }
    }
}
