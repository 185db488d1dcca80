/*
 * Describes one on-page widget of a form field: the FormField fixed at construction, plus bounds,
 * rotation, colors, font, alignment and border settings that callers can change. Visibility,
 * print, read-only, name and tooltip have internal setters, so only library code fills them. Three
 * setters normalize input instead of rejecting it.
 */
using DevExpress.Drawing;
using System;
using System.Drawing;

namespace DevExpress.Docs.Pdf {
    public abstract class BaseWidget {
        double borderWidth = 1;
        string fontFamily = string.Empty;
        double fontSize = 12.0;
        public bool Visible { get; internal set; } = true;
        public bool Print { get; internal set; } = true;
        public Color BackgroundColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Black;
        public Color BorderColor { get; set; } = Color.Black;
        protected BaseWidget(FormField formField) {
            FormField = formField;
        }
        public RectangleF Bounds { get; set; }
        public FormField FormField { get; }
        public string FieldName { get; internal set; }
        public bool ReadOnly { get; internal set; }
        public string ToolTip { get; internal set; }
        public double RotationAngle { get; set; }
        public FormFieldTextAlignment TextAlignment { get; set; }
        public string FontFamily {
            get => fontFamily;
            // A null family is stored as an empty string, so the getter never returns null.
            set => fontFamily = value ?? string.Empty;
        }
        public DXFontStyle FontStyle { get; set; }
        public double FontSize {
            get => fontSize;
            // Negative values clamp to zero, for example -4 becomes 0; BorderWidth does the same.
            set => fontSize = Math.Max(0, value);
        }
        public FormFieldBorderStyle BorderStyle { get; set; }
        public double BorderWidth {
            get => borderWidth;
            set => borderWidth = Math.Max(0, value);
        }
    }
}
