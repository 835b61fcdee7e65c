/*
 * Translates the feel a property control asks for into a feel object registered with the
 * property's grid. GetFeel looks each feel up by name on the grid that owns the property and
 * returns null for any feel the switch does not handle. Multiline editing is the one case with a
 * side effect: it also sets the property's row height multiplier from the measured text width.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using VisualHint.SmartPropertyGrid;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;

    static class PropertyFeelMapper
    {
        /// <summary>
        /// Names of custom feels; they are the keys passed to GetRegisteredFeel and must match the
        /// names the feels were registered under.
        /// </summary>
        public const string CustomFeelCheckedValueEdit = "checked_value_edit";
        public const string CustomFeelCheckedValueButtonEdit = "checked_value_button_edit";
        public const string CustomFeelCheckedValueMultilineEdit = "checked_value_multiline_edit";
        public const string CustomFeelCheckedValuePasswordEdit = "checked_value_password_edit";
        public const string CustomFeelCheckedEnableStateList = "checked_enable_state_list";
        public const string CustomFeelCheckedValueButtonEditReadonly = "checked_value_button_edit_readonly";


        /// <summary>
        /// Gets the propertyfeel, depending on the derived property class
        /// and formats string to measure width and height of drawed string, with the
        /// property font
        /// </summary>
        /// <param name="propertyEnum">The enumerator of the grid property.</param>
        /// <param name="propertyCtrl">The property control that determines the feel.</param>
        /// <returns>The registered feel of the property grid.</returns>
        public static PropertyFeel GetFeel(PropertyEnumerator propertyEnum, IPropertyCtrl propertyCtrl)
        {
            PropertyFeel ppgFeel = null;
            PropertyGrid ppg = propertyEnum.Property.ParentGrid;
            switch (propertyCtrl.Feel)
            {
            // A plain button feel is served by the read-only variant of the checked button-edit
            // feel.
            case PropertyValueFeel.FeelButton :
                ppgFeel = ppg.GetRegisteredFeel(CustomFeelCheckedValueButtonEditReadonly);
                break;
            case PropertyValueFeel.FeelCheckbox :
                ppgFeel = ppg.GetRegisteredFeel("checkbox");
                break;
            // The color chooser is shown through the generic list feel.
            case PropertyValueFeel.FeelColorChooser :
                ppgFeel = ppg.GetRegisteredFeel("list");
                break;
            case PropertyValueFeel.FeelDateTime :
                ppgFeel = ppg.GetRegisteredFeel("datetime");
                break;
            case PropertyValueFeel.FeelEdit :
                ppgFeel = ppg.GetRegisteredFeel(CustomFeelCheckedValueEdit);
                break;
            case PropertyValueFeel.FeelEditButton :
                ppgFeel = ppg.GetRegisteredFeel(CustomFeelCheckedValueButtonEdit);
                break;
            case PropertyValueFeel.FeelEditPassword :
                ppgFeel = ppg.GetRegisteredFeel(CustomFeelCheckedValuePasswordEdit);
                break;
            case PropertyValueFeel.FeelFontButton :
                ppgFeel = ppg.GetRegisteredFeel("fontbutton");
                break;
            case PropertyValueFeel.FeelList :
                PropertyListboxCtrl listbox = propertyCtrl as PropertyListboxCtrl;
                // The plain list feel is used only for a PropertyListboxCtrl without enable
                // states; any other control type, or a listbox with states, gets the custom
                // enable-state list.
                if (listbox != null && listbox.EnablesStates == null)
                {
                    ppgFeel = ppg.GetRegisteredFeel("list");
                }
                else
                {
                    ppgFeel = ppg.GetRegisteredFeel(CustomFeelCheckedEnableStateList);
                }
                break;
            case PropertyValueFeel.FeelEditList:
                ppgFeel = ppg.GetRegisteredFeel("editlist");
                break;
            case PropertyValueFeel.FeelMaskedEdit :
                ppgFeel = ppg.GetRegisteredFeel("maskededit");
                break;
            case PropertyValueFeel.FeelMultilineEdit :
                ppgFeel = ppg.GetRegisteredFeel(CustomFeelCheckedValueMultilineEdit);
                // Width left for the value after the label column; the display string is measured
                // against it plus the text margin to find how many text rows it needs.
                int valueColumnWidth = ppg.Width - ppg.LabelColumnWidth;
                using (System.Drawing.Graphics gfx = ppg.CreateGraphics())
                {
                    Property property = propertyEnum.Property;
                    System.Drawing.SizeF size = gfx.MeasureString(property.Value.DisplayString, property.Value.Font);
                    // Example: a string measuring 450 pixels against a row width of 200 gives
                    // 2.25, which is truncated to 2 and then raised to 3 rows.
                    double fWidthMultiplier = (size.Width / (valueColumnWidth + PropertyGrid.GlobalTextMargin));
                    int iFullHeight = (int) fWidthMultiplier;
                    // The test holds for any ratio that is not negative, so the row count is the
                    // truncated ratio plus one, and an exact ratio of 2.0 also yields 3.
                    iFullHeight += (fWidthMultiplier - iFullHeight) >= 0 ? 1 : 0;
                    property.HeightMultiplier = iFullHeight;
                }
                break;
            case PropertyValueFeel.FeelRadioButton :
                ppgFeel = ppg.GetRegisteredFeel("radiobutton");
                break;
            case PropertyValueFeel.FeelTrackbar :
                ppgFeel = ppg.GetRegisteredFeel("trackbar");
                break;
            case PropertyValueFeel.FeelUpDown :
                ppgFeel = ppg.GetRegisteredFeel("updown");
                break;
            }
            // Null when propertyCtrl.Feel matched no case.
            return ppgFeel;
        }
    }
}
