// Stand-in for the outside PDF engine's form reader: fields and widgets from the form's dictionaries, through PdfPig.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Parser.Parts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace DevExpress.Pdf {
    sealed class FormReader {
        // Field type, flags, value, default appearance and justification pass from a field to its kids.
        record struct Inherited(string Type, int Flags, IToken Value, string Appearance, int Justification);

        // A check box's caption is a ZapfDingbats character.
        internal static readonly Dictionary<string, PdfAcroFormButtonStyle> Captions = new Dictionary<string, PdfAcroFormButtonStyle> {
            ["4"] = PdfAcroFormButtonStyle.Check, ["l"] = PdfAcroFormButtonStyle.Circle, ["8"] = PdfAcroFormButtonStyle.Cross,
            ["u"] = PdfAcroFormButtonStyle.Diamond, ["n"] = PdfAcroFormButtonStyle.Square, ["H"] = PdfAcroFormButtonStyle.Star
        };

        readonly IPdfTokenScanner scanner;
        readonly PdfDocument document;
        readonly Dictionary<long, PdfPage> pagesByAnnotation;
        DictionaryToken fonts;

        public FormReader(IPdfTokenScanner scanner, PdfDocument document, Dictionary<long, PdfPage> pagesByAnnotation) {
            this.scanner = scanner;
            this.document = document;
            this.pagesByAnnotation = pagesByAnnotation;
        }

        public void Read(DictionaryToken catalog) {
            if(!catalog.TryGet(NameToken.AcroForm, scanner, out DictionaryToken acroForm) || !acroForm.TryGet(NameToken.Fields, scanner, out ArrayToken fields))
                return;
            if(acroForm.TryGet(NameToken.Dr, scanner, out DictionaryToken resources))
                resources.TryGet(NameToken.Font, scanner, out fonts);
            document.DocumentCatalog.GetExistingOrCreateNewInteractiveForm();
            var inherited = new Inherited(null, 0, null, Text(acroForm, NameToken.Da), Int(acroForm, NameToken.Q) ?? 0);
            foreach(IToken field in fields.Data)
                ReadField(field, null, inherited);
        }

        void ReadField(IToken token, PdfInteractiveFormField parent, Inherited inherited) {
            if(!DirectObjectFinder.TryGet(token, scanner, out DictionaryToken dictionary))
                return;
            string partialName = Text(dictionary, NameToken.T);
            string name = parent == null ? partialName : partialName == null ? parent.Name : parent.Name + "." + partialName;
            inherited = new Inherited(
                dictionary.TryGet(NameToken.Ft, scanner, out NameToken type) ? type.Data : inherited.Type,
                Int(dictionary, NameToken.Ff) ?? inherited.Flags,
                dictionary.TryGet(NameToken.V, out IToken value) ? value : inherited.Value,
                Text(dictionary, NameToken.Da) ?? inherited.Appearance,
                Int(dictionary, NameToken.Q) ?? inherited.Justification);
            IReadOnlyList<IToken> kids = dictionary.TryGet(NameToken.Kids, scanner, out ArrayToken array) ? array.Data : null;
            // Kids with a name are fields; kids without one are the field's widgets.
            if(kids != null && kids.Any(kid => DirectObjectFinder.TryGet(kid, scanner, out DictionaryToken kidDictionary) && kidDictionary.ContainsKey(NameToken.T))) {
                var node = new PdfInteractiveFormField(PdfFormFieldType.Text, name) { Parent = parent, SourceReference = (token as IndirectReferenceToken)?.Data };
                foreach(IToken kid in kids)
                    ReadField(kid, node, inherited);
                return;
            }
            PdfInteractiveFormField field = CreateField(dictionary, name, inherited);
            if(field == null) {
                document.DocumentCatalog.InteractiveForm.SourceFields.Add((parent, scanner, token));
                return;
            }
            field.Parent = parent;
            field.AlternateName = Text(dictionary, NameToken.Tu);
            field.Flags = (PdfInteractiveFormFieldFlags)inherited.Flags;
            field.TextJustification = (PdfTextJustification)inherited.Justification;
            field.TextState = ReadAppearance(inherited.Appearance);
            string appearanceState = null;
            foreach(IToken widget in kids ?? new[] { token }) {
                string widgetState = ReadWidget(widget, field);
                appearanceState ??= widgetState;
            }
            if(field is PdfButtonFormField button) {
                button.OnState = field.Widgets.Select(widget => widget.OnState).FirstOrDefault(state => state != null);
                // Without a value, the widget's appearance state tells whether the button is on.
                button.State = (DirectObjectFinder.TryGet(inherited.Value, scanner, out NameToken state) ? state.Data : appearanceState) ?? "Off";
            }
            document.DocumentCatalog.InteractiveForm.Fields.Add(field);
        }

        // Push buttons and unknown field types are not read, but kept.
        PdfInteractiveFormField CreateField(DictionaryToken dictionary, string name, Inherited inherited) {
            var flags = (PdfInteractiveFormFieldFlags)inherited.Flags;
            switch(inherited.Type) {
                case "Tx":
                    return new PdfTextFormField(name) { Text = inherited.Value == null ? null : PdfDocumentReader.Text(inherited.Value, scanner) };
                case "Btn" when !flags.HasFlag(PdfInteractiveFormFieldFlags.PushButton):
                    return new PdfButtonFormField(flags.HasFlag(PdfInteractiveFormFieldFlags.Radio) ? PdfFormFieldType.RadioGroup : PdfFormFieldType.CheckBox, name);
                case "Ch":
                    var choice = new PdfChoiceFormField(flags.HasFlag(PdfInteractiveFormFieldFlags.Combo) ? PdfFormFieldType.ComboBox : PdfFormFieldType.ListBox, name);
                    if(dictionary.TryGet(NameToken.Opt, scanner, out ArrayToken options))
                        foreach(IToken option in options.Data) {
                            // An option is a display text, or a pair of export value and display text.
                            if(DirectObjectFinder.TryGet(option, scanner, out ArrayToken pair) && pair.Length == 2)
                                choice.Options.Add((PdfDocumentReader.Text(pair[0], scanner), PdfDocumentReader.Text(pair[1], scanner)));
                            else if(PdfDocumentReader.Text(option, scanner) is string text)
                                choice.Options.Add((text, text));
                        }
                    if(inherited.Value != null && DirectObjectFinder.TryGet(inherited.Value, scanner, out ArrayToken values))
                        choice.SelectedValues.AddRange(values.Data.Select(v => PdfDocumentReader.Text(v, scanner)).Where(v => v != null));
                    else if(inherited.Value != null && PdfDocumentReader.Text(inherited.Value, scanner) is string selected)
                        choice.SelectedValues.Add(selected);
                    return choice;
                case "Sig":
                    return new PdfInteractiveFormField(PdfFormFieldType.Signature, name);
                default:
                    return null;
            }
        }

        // Returns the appearance state. A widget that no page lists is not read.
        string ReadWidget(IToken token, PdfInteractiveFormField field) {
            long number = token is IndirectReferenceToken reference ? reference.Data.ObjectNumber : 0;
            if(!pagesByAnnotation.TryGetValue(number, out PdfPage page) || !DirectObjectFinder.TryGet(token, scanner, out DictionaryToken dictionary))
                return null;
            double[] rect = PdfDocumentReader.Numbers(dictionary, NameToken.Rect, scanner) ?? new double[4];
            var widget = new PdfWidgetAnnotation(page, field, new PdfRectangle(rect[0], rect[1], rect[2], rect[3])) {
                ObjectNumber = (int)number,
                Flags = (PdfAnnotationFlags)(Int(dictionary, NameToken.F) ?? 0)
            };
            if(dictionary.TryGet(NameToken.Mk, scanner, out DictionaryToken characteristics)) {
                widget.AppearanceCharacteristics = new PdfWidgetAppearanceCharacteristics {
                    RotationAngle = Int(characteristics, NameToken.R) ?? 0,
                    BackgroundColor = Color(characteristics, NameToken.Bg),
                    BorderColor = Color(characteristics, NameToken.Bc)
                };
                widget.ButtonStyle = Text(characteristics, NameToken.Ca) is string caption && Captions.TryGetValue(caption, out var style) ? style : null;
            }
            if(dictionary.TryGet(NameToken.Bs, scanner, out DictionaryToken border)) {
                if(border.TryGet(NameToken.W, scanner, out NumericToken width))
                    widget.BorderWidth = width.Double;
                if(border.TryGet(NameToken.S, scanner, out NameToken style))
                    widget.BorderStyle = new PdfAnnotationBorderStyle(style.Data);
            }
            if(dictionary.TryGet(NameToken.Ap, scanner, out DictionaryToken appearance) && appearance.TryGet(NameToken.N, scanner, out DictionaryToken normal))
                widget.OnState = normal.Data.Keys.FirstOrDefault(key => key != "Off");
            page.Widgets.Add(widget);
            field.Widgets.Add(widget);
            return dictionary.TryGet(NameToken.As, scanner, out NameToken state) ? state.Data : null;
        }

        // Such as "/Helv 10 Tf 0 0 1 rg"; the font is named by its base font.
        PdfAppearanceTextParameters ReadAppearance(string appearance) {
            if(appearance == null)
                return null;
            string[] parts = appearance.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            string fontName = null;
            double fontSize = 0;
            PdfColor color = null;
            for(int i = 0; i < parts.Length; i++) {
                int components = parts[i] switch { "g" => 1, "rg" => 3, "k" => 4, _ => 0 };
                if(components > 0 && i >= components)
                    color = new PdfColor(parts.Skip(i - components).Take(components).Select(Number).ToArray());
                else if(parts[i] == "Tf" && i >= 2) {
                    fontName = parts[i - 2].TrimStart('/');
                    fontSize = Number(parts[i - 1]);
                }
            }
            if(fontName != null && fonts != null && fonts.TryGet(NameToken.Create(fontName), scanner, out DictionaryToken font) && font.TryGet(NameToken.BaseFont, scanner, out NameToken baseFont))
                fontName = baseFont.Data;
            return new PdfAppearanceTextParameters(fontName, fontSize, color);
        }

        static double Number(string text) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;

        PdfColor Color(DictionaryToken dictionary, NameToken key) {
            double[] components = PdfDocumentReader.Numbers(dictionary, key, scanner);
            return components == null ? null : new PdfColor(components);
        }

        string Text(DictionaryToken dictionary, NameToken key) => dictionary.TryGet(key, out IToken token) ? PdfDocumentReader.Text(token, scanner) : null;

        int? Int(DictionaryToken dictionary, NameToken key) => dictionary.TryGet(key, scanner, out NumericToken number) ? number.Int : null;
    }
}
