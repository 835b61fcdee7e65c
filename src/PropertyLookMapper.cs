/*
 * Turns an IPropertyCtrl's Look into a new SmartPropertyGrid PropertyLook for a grid property.
 * Most cases just create the matching look. Date-time, masked edit and track bar read extra
 * settings from the concrete control type. A radio button look also sets the property's row height
 * multiplier. Any Look value without a case, such as LookNone, which the text box, combo box and
 * hyperlink controls return, gives null.
 */
using System;
using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;
using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
using VisualHint.SmartPropertyGrid;
using System.Windows.Forms;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    internal static class PropertyLookMapper
    {
        public static PropertyLook GetLook(IPropertyCtrl propertyCtrl, Property property)
        {
            PropertyLook look = null;

            // A Look value with no case below leaves look null, and the caller receives null.
            switch (propertyCtrl.Look)
            {
                case PropertyValueLook.LookAlphaColor:
                    look = new PropertyAlphaColorLook();
                    break;
                case PropertyValueLook.LookCheckbox:
                    look = new PropertyCheckboxLook();
                    break;
                case PropertyValueLook.LookColor:
                    look = new PropertyColorLook();
                    break;
                case PropertyValueLook.LookDateTime:
                    {
                        // If the control reporting LookDateTime is not a PropertyDateTimeCtrl,
                        // this stays null and null is returned.
                        PropertyDateTimeLook dateTimeLook = null;

                        PropertyDateTimeCtrl propertyDateTimeCtrl = propertyCtrl as PropertyDateTimeCtrl;

                        if (propertyDateTimeCtrl != null)
                        {
                            // A PropertyDateTimeCtrl built with only showUpDown passes Short with
                            // a null custom format. One built with a format string passes Custom
                            // with that string.
                            dateTimeLook = new PropertyDateTimeLook(propertyDateTimeCtrl.Format, propertyDateTimeCtrl.CustomFormat,
                                propertyDateTimeCtrl.ShowUpDown);
                        }

                        look = dateTimeLook;
                        break;
                    }
                case PropertyValueLook.LookFontName:
                    look = new PropertyFontNameLook();
                    break;
                case PropertyValueLook.LookMaskedEdit:
                    {
                        PropertyMaskedTextboxCtrl maskedTextBox = propertyCtrl as PropertyMaskedTextboxCtrl;
                        PropertyMaskedEditLook maskedLook = null;
                        if (maskedTextBox != null)
                        {
                            maskedLook = new PropertyMaskedEditLook(maskedTextBox.Mask);
                        }
                        else
                        {
                          // Any other control reporting LookMaskedEdit gets a look with an empty
                          // mask instead of null.
                          maskedLook = new PropertyMaskedEditLook("");
                        }
                        look = maskedLook;
                        break;
                    }
                case PropertyValueLook.LookMultilineEdit:
                    look = new PropertyMultilineEditLook();
                    break;
                case PropertyValueLook.LookPassword:
                    look = new PropertyPasswordLook();
                    break;
                case PropertyValueLook.LookRadioButton:
                    look = new PropertyRadioButtonLook();

                    PropertyDisplayValueBase displayValueCtrl = propertyCtrl as PropertyDisplayValueBase;

                    if (displayValueCtrl != null && displayValueCtrl.DisplayValues != null)
                    {
                        // This changes the property passed in: the row height multiplier becomes
                        // the number of display values, so four values give 4.
                        property.HeightMultiplier = displayValueCtrl.DisplayValues.Count;
                    }
                    break;
                case PropertyValueLook.LookTrackBar:
                    {
                        PropertyTrackBarCtrl trackBar = propertyCtrl as PropertyTrackBarCtrl;
                        PropertyProgressBarLook progressBarLook = null;
                        // A null or empty FormatString uses the progress bar look without a format
                        // string. Both branches pass true as the first argument.
                        if (trackBar != null && !String.IsNullOrEmpty(trackBar.FormatString))
                        {
                            progressBarLook = new PropertyProgressBarLook(true, trackBar.FormatString);
                        }
                        else
                        {
                            progressBarLook = new PropertyProgressBarLook(true);
                        }
                        look = progressBarLook;
                        break;
                    }
            }
            return look;
        }
    }
}
