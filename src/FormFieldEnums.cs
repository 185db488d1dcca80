using System;

namespace DevExpress.Docs.Pdf {

    /// <summary>
    /// Enumerates possible styles of the form field border.
    /// </summary>
    public enum FormFieldBorderStyle {
        /// <summary>
        /// Specifies that the border is drawn as a solid line.
        /// </summary>
        Solid = 0,
        /// <summary>
        /// Specifies that the border is drawn as a inset effect, rendering the border as sunken.
        /// </summary>
        Inset = 1,
        /// <summary>
        /// Specifies that the border is drawn as a beveled (embossed) effect.
        /// </summary>
        Beveled = 2,
        /// <summary>
        /// Specifies that the border is drawn as a dashed line.
        /// </summary>
        Dashed = 3
    }

    /// <summary>
    /// Enumerates possible text field types.
    /// </summary>
    public enum FormFieldTextFieldType {
        /// <summary>
        /// Specifies that the text field is a plain text field.
        /// </summary>
        PlainText = 0,
        /// <summary>
        /// Specifies that the text field is a secure field for entering a password.
        /// </summary>
        Password = 1,
        /// <summary>
        /// Specifies that the text field is a field for a file name which a user can select for submission.
        /// </summary>
        FileSelect = 2
    }

    /// <summary>
    /// Enumerates possible styles of the form field button.
    /// </summary>
    public enum FormFieldButtonStyle {
        /// <summary>
        /// Specifies that the button is a circle.
        /// </summary>
        Circle = 0,
        /// <summary>
        /// Specifies that the button is a check.
        /// </summary>
        Check = 1,
        /// <summary>
        /// Specifies that the button is a star.
        /// </summary>
        Star = 2,
        /// <summary>
        /// Specifies that the button is a cross.
        /// </summary>
        Cross = 3,
        /// <summary>
        /// Specifies that the button is a diamond.
        /// </summary>
        Diamond = 4,
        /// <summary>
        /// Specifies that the button is a square.
        /// </summary>
        Square = 5
    }

    /// <summary>
    /// Enumerates possible special field types.
    /// </summary>
    public enum FormFieldSpecialFormatType
    {
        /// <summary>
        /// Specifies 5-digit field type.
        /// </summary>
        FiveDigitZipCode = 0,
        /// <summary>
        /// Specifies 9-digit field type.
        /// </summary>
        NineDigitZipCode = 1,
        /// <summary>
        /// Specifies phone number field type.
        /// </summary>
        PhoneNumber = 2,
        /// <summary>
        /// Specifies social security field type.
        /// </summary>
        SocialSecurityNumber = 3
    }

    /// <summary>
    /// Enumerates possible styles of the form field currency.
    /// </summary>
    public enum FormFieldCurrencyStyle
    {
        /// <summary>
        /// Specifies that currency sign is omitted.
        /// </summary>
        None = 0,
        /// <summary>
        /// Specifies that the currency sign precedes the number.
        /// </summary>
        Before = 1,
        /// <summary>
        /// Specifies that the currency sign precedes the number separated with the space.
        /// </summary>
        BeforeWithSpace = 2,
        /// <summary>
        /// Specifies that the currency sign follows the number.
        /// </summary>
        After = 3,
        /// <summary>
        /// Specifies that the currency sign follows the number separated with the space.
        /// </summary>
        AfterWithSpace = 4,
    }

    /// <summary>
    /// Enumerates possible styles of separator in the form field number.
    /// </summary>
    public enum FormFieldNumberSeparatorStyle
    {
        /// <summary>
        /// Indicates that a number is formatted with comma as group separator and dot as decimal separator.
        /// </summary>
        CommaDot = 0,
        /// <summary>
        /// Indicates that a number is formatted without group separator and with dot as decimal separator.
        /// </summary>
        Dot = 1,
        /// <summary>
        /// Indicates that a number is formatted with dot as group separator and comma as decimal separator.
        /// </summary>
        DotComma = 2,
        /// <summary>
        /// Indicates that a number is formatted without group separator and with comma as decimal separator.
        /// </summary>
        Comma = 3,
        /// <summary>
        /// Indicates that a number is formatted with apostrophe as group separator and dot as decimal separator.
        /// </summary>
        ApostropheDot = 4,
    }

    /// <summary>
    /// Enumerates possible styles of presentation of negative number in the form field number.
    /// </summary>
    [Flags]
    public enum FormFieldNegativeNumberStyle
    {
        /// <summary>
        /// No style is applied.
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that a text of negative number is presented with red color.
        /// </summary>
        UseRedText = 1,
        /// <summary>
        /// Indicates that negative number is surrounded with parentheses (negative number sign is omitted).
        /// </summary>
        ShowParentheses = 2,
    }

    /// <summary>
    /// Enumerates possible alignment of the text in the form field.
    /// </summary>
    public enum FormFieldTextAlignment {
        /// <summary>
        /// Indicates that text of form field is left aligned.
        /// </summary>
        Near = 0,
        /// <summary>
        /// Indicates that text of form field is aligned to center horizontally.
        /// </summary>
        Center = 1,
        /// <summary>
        /// Indicates that text of form field is right aligned.
        /// </summary>
        Far = 2
    }
}
