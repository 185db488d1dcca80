// Stand-in for the outside PDF engine's in-memory document: pages, widgets and the interactive form.
using System;
using System.Collections.Generic;
using DevExpress.Pdf.Native.Bridge;
using DevExpress.Pdf.Native.Redaction;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace DevExpress.Pdf {
    public class PdfPage : IPdfPage {
        PdfRectangle cropBox, bleedBox, trimBox, artBox;
        IList<IPdfPageContentElement> contentElements = new List<IPdfPageContentElement>();
        public PdfPage(PdfRectangle mediaBox) {
            MediaBox = mediaBox;
        }
        // Unset boxes default as PDF says.
        public PdfRectangle MediaBox { get; set; }
        public PdfRectangle CropBox { get => cropBox ?? MediaBox; set => cropBox = value; }
        public PdfRectangle BleedBox { get => bleedBox ?? CropBox; set => bleedBox = value; }
        public PdfRectangle TrimBox { get => trimBox ?? CropBox; set => trimBox = value; }
        public PdfRectangle ArtBox { get => artBox ?? CropBox; set => artBox = value; }
        public int Rotate { get; set; }
        // Setting the elements replaces the content read.
        public IList<IPdfPageContentElement> ContentElements {
            get => contentElements;
            set {
                contentElements = value;
                KeepSourceContent = false;
            }
        }
        public List<PdfWidgetAnnotation> Widgets { get; } = new List<PdfWidgetAnnotation>();
        // What the writer copies a page as read from.
        internal IPdfTokenScanner Source { get; set; }
        internal DictionaryToken SourceDictionary { get; set; }
        internal IToken SourceResources { get; set; }
        internal bool KeepSourceContent { get; set; }
        // Links lead to the page as written; annotations other than the widgets read are copied.
        internal IndirectReference? SourceReference { get; set; }
        internal List<IToken> SourceAnnotations { get; } = new List<IToken>();
    }

    public class PdfDocument : IPdfDocument, IDisposable {
        public List<PdfPage> Pages { get; } = new List<PdfPage>();
        public PdfDocumentCatalog DocumentCatalog { get; } = new PdfDocumentCatalog();
        // Dates in PDF syntax.
        public Dictionary<string, string> Info { get; } = new Dictionary<string, string>();
        // The read file stays open for copying.
        internal IDisposable Source { get; set; }
        public PdfPage AddPage(PdfRectangle mediaBox) {
            var page = new PdfPage(mediaBox);
            Pages.Add(page);
            return page;
        }
        public void Dispose() => Source?.Dispose();
    }

    public class PdfDocumentCatalog {
        public PdfInteractiveForm InteractiveForm { get; private set; }
        // The catalog read, whose other entries the writer copies.
        internal IPdfTokenScanner Source { get; set; }
        internal DictionaryToken SourceDictionary { get; set; }
        public PdfInteractiveForm GetExistingOrCreateNewInteractiveForm() => InteractiveForm ??= new PdfInteractiveForm();
    }

    public class PdfInteractiveForm {
        // Terminal fields.
        public List<PdfInteractiveFormField> Fields { get; } = new List<PdfInteractiveFormField>();
        // Fields the reader does not read (push buttons, unknown types), kept as read under their parents.
        internal List<(PdfInteractiveFormField Parent, IPdfTokenScanner Source, IToken Field)> SourceFields { get; } = new List<(PdfInteractiveFormField, IPdfTokenScanner, IToken)>();
        public void AddInteractiveFormField(PdfInteractiveFormField field) => Fields.Add(field);
    }

    public enum PdfFormFieldType { Text, CheckBox, RadioGroup, ListBox, ComboBox, Signature }

    [Flags]
    public enum PdfInteractiveFormFieldFlags { None = 0, ReadOnly = 1, Required = 2, NoExport = 4, Multiline = 0x1000, Password = 0x2000, NoToggleToOff = 0x4000, Radio = 0x8000, PushButton = 0x10000, Combo = 0x20000, Edit = 0x40000, MultiSelect = 0x200000 }

    public enum PdfTextJustification { Left = 0, Center = 1, Right = 2 }

    public class PdfInteractiveFormField {
        public PdfInteractiveFormField(PdfFormFieldType type, string name) {
            Type = type;
            Name = name;
        }
        public PdfFormFieldType Type { get; }
        // The fully qualified name.
        public string Name { get; set; }
        public PdfInteractiveFormField Parent { get; set; }
        // A parent's object as read: the fields kept as read name it.
        internal IndirectReference? SourceReference { get; set; }
        public string AlternateName { get; set; }
        public PdfInteractiveFormFieldFlags Flags { get; set; }
        public PdfTextJustification TextJustification { get; set; }
        public PdfAppearanceTextParameters TextState { get; set; }
        public List<PdfWidgetAnnotation> Widgets { get; } = new List<PdfWidgetAnnotation>();
    }

    public class PdfTextFormField : PdfInteractiveFormField {
        public PdfTextFormField(string name) : base(PdfFormFieldType.Text, name) { }
        public string Text { get; set; }
    }

    // State is the selected on state, or Off.
    public class PdfButtonFormField : PdfInteractiveFormField {
        public PdfButtonFormField(PdfFormFieldType type, string name) : base(type, name) { }
        public string OnState { get; set; }
        public string State { get; set; }
    }

    // The selection holds export values.
    public class PdfChoiceFormField : PdfInteractiveFormField {
        public PdfChoiceFormField(PdfFormFieldType type, string name) : base(type, name) { }
        public List<(string ExportValue, string Text)> Options { get; } = new List<(string, string)>();
        public List<string> SelectedValues { get; } = new List<string>();
    }

    // As in a default appearance string.
    public class PdfAppearanceTextParameters {
        public PdfAppearanceTextParameters(string fontName, double fontSize, PdfColor fontColor) {
            FontName = fontName;
            FontSize = fontSize;
            FontColor = fontColor;
        }
        public string FontName { get; }
        public double FontSize { get; }
        public PdfColor FontColor { get; }
        public string GetFontName() => FontName;
        public bool GetFontBold() => FontName?.Contains("Bold", StringComparison.OrdinalIgnoreCase) ?? false;
        public bool GetFontItalic() => FontName != null && (FontName.Contains("Italic", StringComparison.OrdinalIgnoreCase) || FontName.Contains("Oblique", StringComparison.OrdinalIgnoreCase));
    }

    [Flags]
    public enum PdfAnnotationFlags { None = 0, Invisible = 1, Hidden = 2, Print = 4, NoZoom = 8, NoRotate = 16, NoView = 32, ReadOnly = 64 }

    public enum PdfAcroFormButtonStyle { Circle = 0, Check = 1, Star = 2, Cross = 3, Diamond = 4, Square = 5 }

    public class PdfAcroFormValueFormat { }

    public class PdfWidgetAppearanceCharacteristics {
        public int RotationAngle { get; set; }
        public PdfColor BackgroundColor { get; set; }
        public PdfColor BorderColor { get; set; }
    }

    public class PdfAnnotationBorderStyle {
        public PdfAnnotationBorderStyle(string styleName) {
            StyleName = styleName;
        }
        // S (solid), D (dashed), B (beveled), I (inset) or U (underline).
        public string StyleName { get; }
    }

    public class PdfWidgetAnnotation {
        public PdfWidgetAnnotation(PdfPage page, PdfInteractiveFormField field, PdfRectangle rect) {
            Page = page;
            InteractiveFormField = field;
            Rect = rect;
        }
        public PdfPage Page { get; }
        public PdfInteractiveFormField InteractiveFormField { get; }
        public PdfRectangle Rect { get; set; }
        // 0 for a new widget.
        public int ObjectNumber { get; internal set; }
        public PdfAnnotationFlags Flags { get; set; }
        public PdfWidgetAppearanceCharacteristics AppearanceCharacteristics { get; set; }
        public double BorderWidth { get; set; } = 1;
        public PdfAnnotationBorderStyle BorderStyle { get; set; }
        public PdfAcroFormButtonStyle? ButtonStyle { get; set; }
        public string OnState { get; set; }
    }
}

namespace DevExpress.Pdf.Native {
    // Form fields use the standard 14 fonts.
    public class PdfFontSearch { }

    public class PdfDocumentStateBase {
        public PdfFontSearch FontSearch { get; } = new PdfFontSearch();
    }
}

namespace DevExpress.Pdf.Native.Bridge {
    public interface IPdfPage {
        PdfRectangle MediaBox { get; set; }
        PdfRectangle CropBox { get; set; }
        PdfRectangle BleedBox { get; set; }
        PdfRectangle TrimBox { get; set; }
        PdfRectangle ArtBox { get; set; }
    }

    public interface IPdfDocument {
        PdfPage AddPage(PdfRectangle mediaBox);
    }
}
