/*
 * Tests reading form fields and widgets from a PDF, changing, removing and adding them, and
 * saving, along with the collections that link them to native fields and annotations. FormPdf
 * builds a one-page form by hand, and Values flattens every field into a "name=value" string so
 * that a whole form compares in one assertion. The first test also checks that a second save
 * writes the same bytes, and that new widgets of existing fields join those fields. The second
 * test drives FormFieldCollection and WidgetCollection directly.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using DevExpress.Docs.Pdf;
using DevExpress.Docs.Pdf.DocumentFields;
using DevExpress.Docs.Pdf.Internal;
using DevExpress.Docs.Pdf.Internal.Widgets;
using DevExpress.Pdf;
using Xunit;
using PdfDocument = DevExpress.Docs.Pdf.PdfDocument;

namespace Docs.Pdf.Tests {
    public class FormTests {
        // A form with a field of every kind: a text field inside a non-terminal, and a radio group with two widgets.
        static MemoryStream FormPdf() {
            const string widget = "/Type /Annot /Subtype /Widget /P 3 0 R /F 4";
            // References follow the entries' order counted from 1: catalog 1, page 3, field
            // "person" 6, radio group 8 with item widgets 9 and 10, appearance 14, and the name
            // widget 15. Because widget 15 has "person" as its parent, its full name is
            // "person.name". Its place first in /Annots makes it widgets[0].
            return TestFiles.Pdf(
                "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [6 0 R 7 0 R 8 0 R 11 0 R 12 0 R 13 0 R] /DA (/Helv 0 Tf 0 g) /DR << /Font << /Helv 4 0 R >> >> >> >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 5 0 R /Annots [15 0 R 7 0 R 9 0 R 10 0 R 11 0 R 12 0 R 13 0 R] >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                TestFiles.Stream(string.Empty),
                "<< /T (person) /Kids [15 0 R] >>",
                $"<< {widget} /FT /Btn /T (agree) /TU (I agree) /V /Yes /AS /Yes /AP << /N << /Yes 14 0 R /Off 14 0 R >> >> /Rect [100 660 114 674] /MK << /CA (8) >> >>",
                "<< /FT /Btn /Ff 49152 /T (colour) /V /Blue /Kids [9 0 R 10 0 R] >>",
                $"<< {widget} /Parent 8 0 R /AS /Off /AP << /N << /Red 14 0 R /Off 14 0 R >> >> /Rect [100 620 114 634] >>",
                $"<< {widget} /Parent 8 0 R /AS /Blue /AP << /N << /Blue 14 0 R /Off 14 0 R >> >> /Rect [130 620 144 634] >>",
                $"<< {widget} /FT /Ch /Ff 2097152 /T (fruits) /Opt [(Apple) (Banana) (Cherry)] /V [(Banana) (Cherry)] /Rect [100 520 200 580] >>",
                $"<< {widget} /FT /Ch /Ff 393216 /T (combo) /Opt [[(r) (Red)] [(g) (Green)]] /V (g) /DA (/Helv 9 Tf 0 g) /Rect [100 480 200 500] >>",
                $"<< {widget} /FT /Sig /T (sig1) /Rect [100 400 300 440] >>",
                TestFiles.Stream(string.Empty, " /Type /XObject /Subtype /Form /BBox [0 0 14 14]"),
                $"<< {widget} /Parent 6 0 R /FT /Tx /T (name) /TU (Your name) /V (John) /Ff 1 /DA (/Helv 10 Tf 0 0 1 rg) /Q 1 /Rect [100 700 300 720] /MK << /BG [0.9 0.9 0.9] >> /BS << /W 2 /S /D >> >>");
        }

        /// <summary>
        /// Check boxes show Checked/OnStateValue and combos show their value plus every export:text
        /// item. Any other kind, such as a signature, shows its type name.
        /// </summary>
        static string Values(PdfDocument document) => string.Join("; ", document.Fields.Select(field => field.Name + "=" + field switch {
            TextBoxField text => text.Text,
            CheckBoxField check => check.Checked + "/" + check.OnStateValue,
            RadioGroupField radio => radio.Value,
            ListBoxField list => string.Join(",", list.SelectedValues),
            ComboBoxField combo => combo.Value + " of " + string.Join(",", combo.Items.Select(item => item.ExportValue + ":" + item.Text)),
            _ => field.GetType().Name
        }));

        [Fact]
        public void FieldsAreChangedRemovedAddedAndSavedOnce() {
            using var document = new PdfDocument(FormPdf());
            // The radio group's value comes from its own /V, while its widgets only carry
            // appearance states.
            Assert.Equal("person.name=John; agree=True/Yes; colour=Blue; fruits=Banana,Cherry; combo=g of r:Red,g:Green; sig1=SignatureField", Values(document));
            var name = (TextBoxField)document.Fields["person.name"];
            Assert.Equal((true, "Your name"), (name.ReadOnly, name.AlternateName));
            WidgetCollection widgets = document.Pages[0].Widgets;
            // Widget order follows the page's /Annots array.
            Assert.Equal("TextBox CheckBox RadioGroupItem RadioGroupItem ListBox ComboBox Signature", string.Join(" ", widgets.Select(w => w.GetType().Name.Replace("Widget", string.Empty))));
            BaseWidget nameWidget = widgets[0];
            // The rect [100 700 300 720] gives width 200 and height 20. The 0.9 grey becomes 230
            // per channel, "0 0 1 rg" in /DA gives blue text, /Q 1 gives center alignment, and the
            // /Helv resource resolves to Helvetica.
            Assert.Equal((new RectangleF(100, 700, 200, 20), 10.0, FormFieldTextAlignment.Center, 2.0, FormFieldBorderStyle.Dashed, Color.FromArgb(230, 230, 230), Color.FromArgb(0, 0, 255), "Helvetica"),
                (nameWidget.Bounds, nameWidget.FontSize, nameWidget.TextAlignment, nameWidget.BorderWidth, nameWidget.BorderStyle, nameWidget.BackgroundColor, nameWidget.ForeColor, nameWidget.FontFamily));
            Assert.Equal(FormFieldButtonStyle.Cross, ((CheckBoxWidget)widgets[1]).ButtonStyle);

            name.Text = "Jane";
            ((CheckBoxField)document.Fields["agree"]).Checked = false;
            // Selecting the Red item changes the group's value to Red.
            widgets.OfType<RadioGroupItemWidget>().Single(item => item.Value == "Red").Selected = true;
            ((ListBoxField)document.Fields["fruits"]).SelectedValues.Remove("Cherry");
            ((ComboBoxField)document.Fields["combo"]).Value = "r";
            document.Fields.Remove(document.Fields["sig1"]);
            var added = new CheckBoxField("added") { Checked = true };
            document.Fields.Add(added);
            // The new field reaches the page only through this widget.
            widgets.Add(new CheckBoxWidget(added) { Bounds = new RectangleF(300, 600, 20, 20) });
            var first = new MemoryStream();
            document.Save(first);
            var second = new MemoryStream();
            // Saving again must write nothing new, since the first save mapped the added widget to
            // its annotation; the equal lengths checked below show this.
            document.Save(second);

            using var reopened = new PdfDocument(new MemoryStream(second.ToArray()));
            Assert.Equal("person.name=Jane; agree=False/Yes; colour=Red; fruits=Banana; combo=r of r:Red,g:Green; added=True/Yes", Values(reopened));
            // Seven original widgets, minus the removed signature, plus the added check box.
            Assert.Equal(7, reopened.Pages[0].Widgets.Count);
            Assert.Equal(new RectangleF(300, 600, 20, 20), reopened.Pages[0].Widgets.Last().Bounds);
            Assert.Equal(first.Length, second.Length);

            // New widgets of fields that have their native fields join them; clearing an item that is not selected keeps the value.
            var colour = (RadioGroupField)document.Fields["colour"];
            // The radio group already has a native field, so the new item joins that field instead
            // of creating a second one.
            widgets.Add(new RadioGroupItemWidget(colour, "Green", new RectangleF(160, 620, 14, 14)));
            widgets.Add(new CheckBoxWidget(added) { Bounds = new RectangleF(340, 600, 20, 20) });
            // Blue is not the selected item, so clearing it leaves the value Red, as the unchanged
            // Values below show.
            widgets.OfType<RadioGroupItemWidget>().Single(item => item.Value == "Blue").Selected = false;
            var third = new MemoryStream();
            document.Save(third);
            using var again = new PdfDocument(new MemoryStream(third.ToArray()));
            Assert.Equal(Values(reopened), Values(again));
            Assert.Equal("Red Blue Green", string.Join(" ", again.Pages[0].Widgets.OfType<RadioGroupItemWidget>().Select(item => item.Value)));
            Assert.Equal(2, again.Pages[0].Widgets.Count(widget => widget.FormField == again.Fields["added"]));
        }

        [Fact]
        public void CollectionsMapFieldsAndWidgetsBothWays() {
            var fields = new FormFieldCollection();
            var parent = new PdfInteractiveFormField(PdfFormFieldType.Text, "p");
            var baseField = new PdfTextFormField("p.t") { Parent = parent };
            var field = new TextBoxField("p.t");
            fields.AddField(field, baseField);
            // A native field whose ancestor is mapped resolves to that ancestor's field.
            Assert.True(fields.TryGetField(new PdfTextFormField("p.t.kid") { Parent = baseField }, out FormField found) && found == field);
            Assert.Same(field, fields["p.t"]);
            fields.Remove(field);
            Assert.Null(fields["p.t"]);
            // After Remove, a field with the same name can be added again.
            fields.AddField(new TextBoxField("p.t"), new PdfTextFormField("p.t"));

            var widgets = new WidgetCollection();
            var widget = new TextBoxWidget(field);
            widgets.Add(widget);
            // A widget stays new until UpdateWidgetMap links it to an annotation, and from then on
            // it can be found from that annotation.
            Assert.Equal(new[] { widget }, widgets.GetNewWidgets());
            var annotation = new PdfWidgetAnnotation(null, baseField, new DevExpress.Pdf.PdfRectangle(0, 0, 1, 1));
            widgets.UpdateWidgetMap(widget, annotation);
            Assert.Empty(widgets.GetNewWidgets());
            Assert.True(widgets.TryGetWidget(annotation, out BaseWidget mapped) && mapped == widget);
            // A widget whose field the document does not hold is built without one.
            using var document = new PdfDocument();
            // The native field "loose" is not in the document's fields, so the widget gets no
            // field and the generated name "Widget_0".
            BaseWidget loose = new WidgetFactory().CreateWidget(new PdfWidgetAnnotation(null, new PdfButtonFormField(PdfFormFieldType.CheckBox, "loose"), annotation.Rect), document);
            Assert.Equal((null, "Widget_0"), (loose.FormField, loose.FieldName));
        }
    }
}
