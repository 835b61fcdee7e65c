namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// defines editor Look
    /// </summary>
    public enum PropertyValueLook
    {
        /// <summary>
        /// Default look, with no special rendering.
        /// </summary>
        LookNone,

        LookAlphaColor,

        LookCheckbox,

        LookColor,

        LookDateTime,

        LookFontName,

        /// <summary>
        /// Value rendered as a hyperlink.
        /// </summary>
        LookHyperlink,

        LookMaskedEdit,

        LookMultilineEdit,

        /// <summary>
        /// character not shown as plain text
        /// </summary>
        LookPassword,

        LookRadioButton,

        LookTrackBar       
    }

    /// <summary>
    /// defines editor feel
    /// </summary>
    public enum PropertyValueFeel
    {
        /// <summary>
        /// textbox for editing
        /// </summary>
        FeelEdit,

        /// <summary>
        /// Editing through a button only.
        /// </summary>
        FeelButton,

        FeelCheckbox,

        FeelColorChooser,

        FeelDateTime,

        /// <summary>
        /// Text box combined with a button that opens an editor.
        /// </summary>
        FeelEditButton,

        /// <summary>
        /// character shown as "*" sign
        /// </summary>
        FeelEditPassword,

        FeelFontButton,

        /// <summary>
        /// Choice from a fixed list of values.
        /// </summary>
        FeelList,

        /// <summary>
        /// text-edit with a predifined syntax
        /// </summary>
        FeelMaskedEdit,

        /// <summary>
        /// editing of mulitlined text
        /// </summary>
        FeelMultilineEdit,

        FeelRadioButton,

        FeelTrackbar,

        /// <summary>
        /// Editing by stepping up and down, typically by the Range Step.
        /// </summary>
        FeelUpDown,

        /// <summary>
        /// Editable list, where typed text is allowed as well as list entries.
        /// </summary>
        FeelEditList
    }
}

namespace torneTec.ConfigurationDesk.PropertyConfiguration.Controls
{
    using torneTec.ConfigurationDesk.PropertyConfiguration;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

    /// <summary>
    /// interface for the window control items
    /// </summary>
    public interface IPropertyCtrl
    {
        /// <summary>
        /// gets/sets the Look
        /// </summary>
        PropertyValueLook Look { get; }

        /// <summary>
        /// gets/sets the Feel
        /// </summary>
        PropertyValueFeel Feel { get; }
    }
}
