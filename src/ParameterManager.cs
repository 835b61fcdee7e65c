/*
 * Builds a property-grid editor from a tree of property nodes and values, and keeps the grid and
 * the items in step afterwards. Populate clears the grid and a map from each item to its grid row.
 * It then walks the root nodes depth-first and appends category, plain, grouped and hyperlink rows
 * with validators, look, feel, fonts and enabled state; each item added is recorded in the map and
 * subscribed to its change event. Item changes reach Update, which moves onto the grid's UI
 * thread, finds the row in the map and applies only the flagged kinds of change. Edits in the grid
 * go the other way through the grid event handlers to the configurator, which accepts or rejects
 * each value, and Dispose unsubscribes from the items and the grid.
 */
namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Controls;
    using torneTec.ConfigurationDesk.PropertyConfiguration.Messages;
    using VisualHint.SmartPropertyGrid;
    using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;
    using PropertyValue = VisualHint.SmartPropertyGrid.PropertyValue;

    /// <summary>
    /// Represents the parameter manager of the property configurator.
    /// </summary>
    internal class ParameterManager : IParameterManager, IDisposable
    {
#region constants

        /// <summary>
        /// Member name passed to AppendProperty together with a PropertyItemTypeDescriptor, telling
        /// the grid which member of that descriptor holds the row's value.
        /// </summary>
        internal const string PropertyDescriptorContainerName = "Value";
        /// <summary>
        /// Member name bound for the extra "unit" value that SetLookAndFeel adds to rows whose item
        /// has a non-empty Unit.
        /// </summary>
        internal const string UnitPropertyName = "Unit";
#endregion
#region variables

        /// <summary>
        /// Running identifier given to every appended row. Populate resets it to 0 and each Append
        /// call post-increments it, so ids are unique within one population and follow the
        /// depth-first build order.
        /// </summary>
        private int id;
        private bool isDisposed = false;
        /// <summary>
        /// Maps each added item to its grid row so Update can find the row to change. The keys are
        /// also exactly the items whose PropertyItemChanged event this manager subscribed to, which
        /// lets ClearPropertyMap unsubscribe them.
        /// </summary>
        private Dictionary<IPropertyItem, PropertyEnumerator> propertyMap;
        private PropertyEditor grid = null;
        private PropertyConfigurator configurator = null;
        private IPropertyConfiguratorContext configuratorContext = null;
        /// <summary>
        /// Delegate bound to Update and reused by BeginInvoke when a change arrives on a thread
        /// other than the grid's.
        /// </summary>
        private UpdateProperty threadSafeUpdate;
        /// <summary>
        /// Serialises the map lookup in Update with ClearPropertyMap, and wraps the ShowProperty
        /// call in Update.
        /// </summary>
        private readonly object lockObject;
        /// <summary>
        /// True only while Populate runs. Update returns at once during that time, so change events
        /// raised while rows are being built do not act on a half-built grid.
        /// </summary>
        private bool populateInProgress;
#endregion

        /// <summary>
        /// Requires a configurator whose user control and property editor both exist; otherwise it
        /// throws before any grid handler is registered. The map capacity of 100 is only an initial
        /// size.
        /// </summary>
        public ParameterManager(PropertyConfigurator configurator)
        {
            lockObject = new object();
            if (configurator == null)
            {
                throw new ArgumentNullException("configurator");
            }
            this.configurator = configurator;
            configuratorContext = configurator.ConfiguratorContext;
            if (configurator.ConfiguratorUserControl != null)
            {
                grid = configurator.ConfiguratorUserControl.PropertyEditorCtrl;
                if (grid == null)
                {
                    throw new NullReferenceException("PropertyEditor");
                }
            }
            else
            {
                throw new NullReferenceException("PropertyConfiguratorUserControl");
            }
            propertyMap = new Dictionary<IPropertyItem, PropertyEnumerator>(100);
            RegisterEventHandler();
            threadSafeUpdate = new UpdateProperty(Update);
        }
        public bool PopulateInProgress
        {
            get
            {
                return populateInProgress;
            }
        }
        /// <summary>
        /// Subscribes the four grid events. UnregisterEventHandler removes the same four; removing
        /// with a new delegate instance works because C# delegates compare equal by target and
        /// method.
        /// </summary>
        private void RegisterEventHandler()
        {
            grid.PropertyChangedEvent += new EventHandler<PropertyChangedEventArgs>(grid_PropertyChangedEvent);
            grid.PropertyButtonClickedEvent += new EventHandler<VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs>(grid_PropertyButtonClickedEvent);
            grid.PropertyExpandedEvent += new EventHandler<PropertyExpandedEventArgs>(grid_PropertyExpandedEvent);
            grid.HyperLinkPropertyClickedEvent += new EventHandler<PropertyHyperLinkClickedEventArgs>(grid_HyperLinkPropertyClickedEvent);
        }
        private void UnregisterEventHandler()
        {
            grid.PropertyChangedEvent -= new EventHandler<PropertyChangedEventArgs>(grid_PropertyChangedEvent);
            grid.PropertyButtonClickedEvent -= new EventHandler<VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs>(grid_PropertyButtonClickedEvent);
            grid.PropertyExpandedEvent -= new EventHandler<PropertyExpandedEventArgs>(grid_PropertyExpandedEvent);
            grid.HyperLinkPropertyClickedEvent -= new EventHandler<PropertyHyperLinkClickedEventArgs>(grid_HyperLinkPropertyClickedEvent);
        }

        /// <summary>
        /// Rebuilds the whole grid from rootNodes and throws on null. An empty collection still
        /// clears the grid after an EmptyParameterList message is submitted. Messages submitted
        /// while building, including those from validators and formatting, are raised inside the
        /// wrapper context created here.
        /// </summary>
        public void Populate(ICollection<IPropertyNode> rootNodes)
        {
            if (rootNodes == null)
            {
                throw new ArgumentNullException("rootNodes");
            }

            try
            {
                // Reset in the outer finally, so Update is not left blocked if building throws.
                populateInProgress = true;
                using (configuratorContext.MessageWrapper.CreateContext())
                {
                    if (rootNodes.Count == 0)
                    {
                        configuratorContext.MessageWrapper.Submit(new EmptyParameterList());
                    }
                    // Old items are unsubscribed before the grid is cleared, so change events from
                    // items of a previous population no longer reach Update.
                    ClearPropertyMap();
                    grid.SuspendLayout();
                    grid.BeginUpdate();
                    try
                    {
                        // Rows are always appended in Categorized mode, and the user's mode is
                        // restored afterwards. For example, if the grid was in another mode, it is
                        // switched to Categorized, rebuilt, switched back, and focus moves to the
                        // navigator control.
                        PropertyGrid.DisplayModes displayMode = grid.DisplayMode;
                        if (displayMode != PropertyGrid.DisplayModes.Categorized)
                        {
                            grid.DisplayMode = PropertyGrid.DisplayModes.Categorized;
                        }
                        grid.Clear();
                        // Ids restart for every population; see the id field.
                        id = 0;
                        foreach (IPropertyNode rootNode in rootNodes)
                        {
                            PropertyEnumerator root = AddRootCategory(rootNode);
                            PopulateNode(rootNode, root);
                        }

                        if (grid.DisplayMode != displayMode)
                        {
                            grid.DisplayMode = displayMode;
                            configurator.ConfiguratorUserControl.PropertyNavigatorCtrl.Focus();
                        }

                        grid.AdjustLabelColumn();
                        // Scrolls the grid so the first displayed row is visible after a rebuild.
                        grid.EnsureVisible(grid.FirstDisplayedProperty);
                    }
                    finally
                    {
                        // EndUpdate and ResumeLayout pair with BeginUpdate and SuspendLayout
                        // above, also when building throws.
                        grid.EndUpdate();
                        grid.ResumeLayout();
                    }
                    // Refresh runs after EndUpdate and ResumeLayout, so the finished layout is
                    // what gets drawn.
                    grid.Refresh();
                }
            }
            finally
            {
                populateInProgress = false;
            }
        }

        /// <summary>
        /// Appends a node's children in their enumeration order. A value whose control is a
        /// hyperlink control becomes a hyperlink row, a grouped value goes to AddGroupedProperty,
        /// and any other value goes to AddProperty. Any item that is not a value is treated as a
        /// node and handled recursively through AddSubCategory.
        /// </summary>
        private void PopulateNode(IPropertyNode propertyNode, PropertyEnumerator catEnum)
        {
            foreach (IPropertyItem propertyItem in propertyNode.PropertyItems)
            {
                IPropertyValue propertyValue = propertyItem as IPropertyValue;
                if (propertyValue != null)
                {
                    if (!(propertyValue.PropertyControl is PropertyHyperlinkCtrl))
                    {
                        IPropertyValueGrouped groupedProperty = propertyValue as IPropertyValueGrouped;
                        if (groupedProperty == null)
                        {
                            AddProperty(propertyValue, catEnum);
                        }
                        else
                        {
                            AddGroupedProperty(groupedProperty, catEnum);
                        }
                    }
                    else
                    {
                        AddHyperlinkProperty(propertyValue, catEnum);
                    }
                }
                else
                {
                    AddSubCategory(propertyItem as IPropertyNode, catEnum);
                }
            }
        }

        /// <summary>
        /// A root category shows value text only when its node has a Value. Its expansion state is
        /// applied before Populate appends its children through PopulateNode.
        /// </summary>
        private PropertyEnumerator AddRootCategory(IPropertyNode propertyNode)
        {
            PropertyEnumerator propEnum = grid.AppendRootCategory(id++, propertyNode.DisplayName);

            Property rootCategory = propEnum.Property;

            if (propertyNode.Value != null)
            {
                AddCategoryValue(propertyNode, rootCategory);
            }

            SetCommonData(propertyNode, propEnum);

            grid.ExpandProperty(propEnum, propertyNode.Expanded);

            return propEnum;
        }

        private PropertyEnumerator AddSubCategory(IPropertyNode propertyNode, PropertyEnumerator parentEnum)
        {
            PropertyEnumerator addedEnum = grid.AppendSubCategory(parentEnum, id++, propertyNode.DisplayName);
            Property category = addedEnum.Property;

            if (propertyNode.Value != null)
            {
                AddCategoryValue(propertyNode, category);
            }

            SetCommonData(propertyNode, addedEnum);

            // Children are appended before ExpandProperty, so the subcategory is expanded or
            // collapsed with its rows already present.
            PopulateNode(propertyNode, addedEnum);

            grid.ExpandProperty(addedEnum, propertyNode.Expanded);

            return addedEnum;
        }

        /// <summary>
        /// Binds the item to a new row through a type descriptor and records the current value as
        /// PreviousValue. It then sets up the validator, look, feel, images, colours and read-only
        /// flag, calls SetCommonData to register the item, and finally applies the font style for
        /// the item's Modified state.
        /// </summary>
        private PropertyEnumerator AddProperty(IPropertyValue propertyValue, PropertyEnumerator parentEnum)
        {
            Attribute[] attributes = GetAttributes(propertyValue);
            PropertyItemTypeDescriptor pitd = new PropertyItemTypeDescriptor(propertyValue, configurator.ConfiguratorContext);
            PropertyEnumerator addEnum = grid.AppendProperty(parentEnum, id++, propertyValue.Name, pitd, PropertyDescriptorContainerName,
                propertyValue.Description, attributes);
            Property property = addEnum.Property;

            property.Value.CultureInfo = configuratorContext.Language;
            // grid_PropertyChangedEvent restores this value when the configurator rejects an edit.
            // It is set only here, when the row is created.
            property.Value.PreviousValue = propertyValue.Value;

            CreateValidator(propertyValue, addEnum);
            SetLookAndFeel(propertyValue, addEnum);
            // An ImageIndex of -1 means no image. The control's own image list takes priority, and
            // in that branch only the list and size are set on the value. Otherwise the grid's
            // list is used together with the item's index.
            if (propertyValue.ImageIndex != -1)
            {
                IPropertyImages propertyImages = propertyValue.PropertyControl as IPropertyImages;
                if (propertyImages != null && propertyImages.Images != null)
                {
                    property.Value.ImageList = propertyImages.Images;
                    property.Value.ImageSize = propertyImages.Images.ImageSize;
                }
                else if (grid.ImageList != null)
                {
                    property.Value.ImageList = grid.ImageList;
                    property.Value.ImageSize = grid.ImageList.ImageSize;
                    property.Value.ImageIndex = propertyValue.ImageIndex;
                }
            }
            property.Value.BackColor = propertyValue.ValueBackColor;
            property.Value.ForeColor = propertyValue.ValueForeColor;
            property.Value.ReadOnly = propertyValue.ReadOnly;

            SetCommonData(propertyValue, addEnum);

            SetValueChangeStyle(property, propertyValue.Modified);

            return addEnum;
        }

        /// <summary>
        /// A linked group becomes a managed string row whose children are appended beneath it, and
        /// the group item's Value is then read back from the row's string value once all children
        /// exist. An unlinked group is an ordinary bound row marked NoLinkWithChildren, with its
        /// children appended below it. In both cases nested groups recurse through this method.
        /// </summary>
        private PropertyEnumerator AddGroupedProperty(IPropertyValueGrouped groupedProperty, PropertyEnumerator catEnum)
        {
            Attribute[] attributes = GetAttributes(groupedProperty);
            PropertyEnumerator addEnum;
            if (groupedProperty.Linked)
            {
                addEnum = grid.AppendManagedProperty(catEnum, id++, groupedProperty.Name, typeof(string), string.Empty, groupedProperty.Description, attributes);
                addEnum.Property.Value.GroupedValueSeparator = groupedProperty.Separator;
                addEnum.Property.Value.CultureInfo = this.configuratorContext.Language;
                foreach (IPropertyValue propertyValue in groupedProperty.PropertyValues)
                {
                    IPropertyValueGrouped groupedValue = propertyValue as IPropertyValueGrouped;
                    if (groupedValue != null)
                    {
                        AddGroupedProperty(groupedValue, addEnum);
                    }
                    else
                    {
                        AddProperty(propertyValue, addEnum);
                    }
                }
                // The edit feel and SetCommonData are applied only after the children are added,
                // so the linked row's text can be read below.
                addEnum.Property.Feel = grid.GetRegisteredFeel("edit");
                SetCommonData(groupedProperty, addEnum);
                // Copies the grid's string for the linked row into the group item, so the item
                // matches what the grid shows.
                groupedProperty.Value = addEnum.Property.Value.GetStringValue();
            }
            else
            {
                addEnum = AddProperty(groupedProperty, catEnum);
                addEnum.Property.Value.NoLinkWithChildren = true;
                foreach (IPropertyValue propertyValue in groupedProperty.PropertyValues)
                {
                    IPropertyValueGrouped groupedValue = propertyValue as IPropertyValueGrouped;
                    if (groupedValue != null)
                    {
                        AddGroupedProperty(groupedValue, addEnum);
                    }
                    else
                    {
                        AddProperty(propertyValue, addEnum);
                    }
                }
            }
            return addEnum;
        }

        /// <summary>
        /// Hyperlink rows bind no value. The Tag lets grid_HyperLinkPropertyClickedEvent find the
        /// item, and SetCommonData sets the same Tag again.
        /// </summary>
        private PropertyEnumerator AddHyperlinkProperty(IPropertyValue propertyValue, PropertyEnumerator parentEnum)
        {
            PropertyEnumerator addEnum = grid.AppendHyperLinkProperty(parentEnum, id++, propertyValue.DisplayName, propertyValue.Description);
            addEnum.Property.Tag = propertyValue;

            SetCommonData(propertyValue, addEnum);

            return addEnum;
        }

        /// <summary>
        /// Applies item-level appearance, enabled state and visibility, and stores the item in Tag,
        /// where every grid handler reads it back. It then records the row in the map and
        /// subscribes to the item. If the same item is added twice, the map entry points to the
        /// later row and the handler is added a second time.
        /// </summary>
        private void SetCommonData(IPropertyItem propertyItem, PropertyEnumerator propertyEnum)
        {
            Property property = propertyEnum.Property;

            property.BackColor = propertyItem.BackColor;
            property.Comment = propertyItem.Description;
            property.DisplayName = propertyItem.DisplayName;
            property.ForeColor = propertyItem.ForeColor;
            property.ImageIndex = propertyItem.ImageIndex;
            property.Tag = propertyItem;
            property.Font = propertyItem.Font;

            grid.EnableProperty(propertyEnum, GetEnabledStateForPropertyItem(property, propertyItem));
            grid.ShowProperty(propertyEnum, propertyItem.Visible);

            AddPropertyItemToMap(propertyItem, propertyEnum);
        }

        /// <summary>
        /// A disabled item always stays disabled, and an enabled item that is not a read-only value
        /// stays enabled. A read-only value stays enabled when its control is a textbox, multiline
        /// textbox, masked textbox, combobox or font control. A button control follows its Editable
        /// flag, a date-time control follows ShowUpDown, and no control or any other control gives
        /// disabled. Read-only is also set separately on the row value in AddProperty.
        /// </summary>
        private bool GetEnabledStateForPropertyItem(Property property, IPropertyItem propertyItem)
        {
            bool result = propertyItem.Enabled;

            if (result == true)
            {
                IPropertyValue propertyValue = propertyItem as IPropertyValue;

                if (propertyValue != null && propertyValue.ReadOnly == true)
                {
                    result = false;

                    if (propertyValue.PropertyControl != null)
                    {
                        PropertyTextboxCtrl textboxControl = propertyValue.PropertyControl as PropertyTextboxCtrl;

                        if (textboxControl != null)
                        {
                            result = true;
                        }
                        else if (propertyValue.PropertyControl is PropertyMultilineTextboxCtrl)
                        {
                            PropertyMultilineTextboxCtrl multilineTextboxControl = propertyValue.PropertyControl as PropertyMultilineTextboxCtrl;

                            if (multilineTextboxControl != null)
                            {
                                result = true;
                            }
                        }
                        else if (propertyValue.PropertyControl is PropertyMaskedTextboxCtrl)
                        {
                            PropertyMaskedTextboxCtrl maskedTextboxControl = propertyValue.PropertyControl as PropertyMaskedTextboxCtrl;

                            if (maskedTextboxControl != null)
                            {
                                result = true;
                            }
                        }
                        else if (propertyValue.PropertyControl is PropertyComboboxCtrl)
                        {
                            PropertyComboboxCtrl comboboxControl = propertyValue.PropertyControl as PropertyComboboxCtrl;

                            if (comboboxControl != null)
                            {
                                result = true;
                            }
                        }
                        else if (propertyValue.PropertyControl is PropertyButtonCtrl)
                        {
                            PropertyButtonCtrl buttonControl = propertyValue.PropertyControl as PropertyButtonCtrl;

                            if (buttonControl != null)
                            {
                                result = buttonControl.Editable;
                            }
                        }
                        else if (propertyValue.PropertyControl is PropertyFontCtrl)
                        {
                            PropertyFontCtrl fontControl = propertyValue.PropertyControl as PropertyFontCtrl;

                            if (fontControl != null)
                            {
                                result = true;
                            }
                        }
                        else
                        {
                            // Reached for any control not matched above; only a date-time control
                            // changes the result here.
                            PropertyDateTimeCtrl dateTimeControl = propertyValue.PropertyControl as PropertyDateTimeCtrl;
                            if (dateTimeControl != null)
                            {
                                result = dateTimeControl.ShowUpDown;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Does nothing when the value has no range, so any validator already on the row stays. A
        /// string value whose control has a text-like feel, or a string value with no control, gets
        /// a text range validator. A trackbar control with an int Min gets an int trackbar
        /// validator. Every other case falls back to a range validator, or to the grouped one when
        /// the parent is a linked group.
        /// </summary>
        private void CreateValidator(IPropertyValue propertyValue, PropertyEnumerator propertyEnum)
        {
            IPropertyValueRange range = propertyValue.Range;

            if (range != null)
            {
                PropertyValidatorBase validator = null;
                IPropertyCtrl control = propertyValue.PropertyControl;

                if (control != null)
                {
                    // The value must be non-null here whenever a range is set, because its runtime
                    // type chooses the validator.
                    if (propertyValue.Value.GetType() == typeof(string))
                    {
                        switch (control.Feel)
                        {
                            case PropertyValueFeel.FeelEdit:
                            case PropertyValueFeel.FeelEditButton:
                            case PropertyValueFeel.FeelEditPassword:
                            case PropertyValueFeel.FeelEditList:
                            case PropertyValueFeel.FeelMultilineEdit:
                                validator = new PropertyValueTextRangeValidator(propertyEnum, range);
                                break;
                        }
                    }
                    else if (control.Feel == PropertyValueFeel.FeelTrackbar)
                    {
                        PropertyTrackBarCtrl trackbarControl = control as PropertyTrackBarCtrl;
                        if (trackbarControl != null)
                        {
                            try
                            {
                                // test for int
                                int check = (int)range.Min;
                                validator = new IntTrackbarValidator(propertyEnum, range);
                            }
                            catch (InvalidCastException ex)
                            {
                                // The message is submitted and then rethrown as a FormatException,
                                // which ends the current Populate or Update call.
                                configuratorContext.MessageWrapper.Submit(new InvalidValidatorRangeType(range.Min.GetType(), propertyValue.DisplayName, typeof(int)));
                                string errorMsg = string.Format(this.configuratorContext.Language, "PropertyValueRange must be of type int. PropertyItem: {0}", propertyValue.DisplayName);
                                throw new FormatException(errorMsg, ex);
                            }
                        }
                    }
                }
                else
                {
                    if (propertyValue.Value.GetType() == typeof(string))
                    {
                        validator = new PropertyValueTextRangeValidator(propertyEnum, range);
                    }
                }

                // Covers non-string values without a trackbar validator, string values whose feel
                // is not in the list above, and trackbar feels whose control is not a
                // PropertyTrackBarCtrl.
                if (validator == null)
                {
                    IPropertyValueGrouped group = propertyValue.Parent as IPropertyValueGrouped;

                    if (group == null || !group.Linked)
                    {
                        validator = new PropertyValueRangeValidator(propertyEnum, propertyValue.Range);
                    }
                    else
                    {
                        validator = new PropertyValueGroupedRangeValidator(propertyEnum, propertyValue.Range);
                    }
                }
                propertyEnum.Property.Value.Validator = validator;
            }
        }

        /// <summary>
        /// Returns either one PropertyValueDisplayedAsAttribute holding a copy of the control's
        /// display values, or an empty array when the control has none or is not a display-value
        /// control.
        /// </summary>
        private static Attribute[] GetAttributes(IPropertyValue propertyValue)
        {
            PropertyDisplayValueBase displayValueBase = propertyValue.PropertyControl as PropertyDisplayValueBase;
            List<Attribute> attributes = new List<Attribute>(1);

            if (displayValueBase != null && displayValueBase.DisplayValues != null)
            {
                string[] displayValues = new string[displayValueBase.DisplayValues.Count];
                displayValueBase.DisplayValues.CopyTo(displayValues, 0);
                attributes.Add(new PropertyValueDisplayedAsAttribute(displayValues));
            }

            return attributes.ToArray();
        }

        /// <summary>
        /// When the item has a unit, a second row value named "unit" is bound to the item's Unit
        /// member and the unit look replaces the mapped look. The feel is mapped only when a
        /// control exists; with no control and no unit, the grid keeps its defaults.
        /// </summary>
        private static void SetLookAndFeel(IPropertyValue propertyValue, PropertyEnumerator propertyEnum)
        {
            IPropertyCtrl propertyControl = propertyValue.PropertyControl;
            Property property = propertyEnum.Property;

            if (propertyControl != null)
            {
                if (string.IsNullOrEmpty(propertyValue.Unit))
                {
                    property.Look = PropertyLookMapper.GetLook(propertyControl, propertyEnum.Property);
                }
                else
                {
                    property.AddValue("unit", propertyValue, UnitPropertyName, null);
                    property.Look = new PropertyUnitLook();
                }
                property.Feel = PropertyFeelMapper.GetFeel(propertyEnum, propertyControl);
            }
            else
            {
                if (!string.IsNullOrEmpty(propertyValue.Unit))
                {
                    property.AddValue("unit", propertyValue, UnitPropertyName, null);
                    property.Look = new PropertyUnitLook();
                }
            }
        }

        /// <summary>
        /// Formats the node value with the node's format and the configurator language. On a
        /// FormatException it falls back to plain "{0}" formatting in the same culture and submits
        /// ParameterFormatError. Only a RootCategory shows the text; for other categories the text
        /// is computed but not used.
        /// </summary>
        private void AddCategoryValue(IPropertyNode propertyNode, Property property)
        {
            string propText = string.Empty;
            object propNodeValue = propertyNode.Value;
            try
            {
                propText = FormatHelper.FormatValueToString(propertyNode.Value, configuratorContext.Language, propertyNode.DisplayValueFormat, null);
            }
            catch (FormatException)
            {
                propText = string.Format(this.configuratorContext.Language, "{0}", propNodeValue);

                configuratorContext.MessageWrapper.Submit(
                    new ParameterFormatError(propertyNode.DisplayName));
            }

            RootCategory rootCategory = property as RootCategory;
            if (rootCategory != null)
            {
                rootCategory.ValueText = propText;
            }
        }

        /// <summary>
        /// Checks run in this order: ignore during Populate, throw on null, ignore NoChanges,
        /// re-post off-thread calls, ignore items not in the map. The Modified state then chooses
        /// which value handling applies, and the Enable, Range, ReadOnly and Visible flags are
        /// applied for any state.
        /// </summary>
        public void Update(IPropertyItem propertyItem, PropertyItemChangeStates changeState)
        {
            if (populateInProgress)
            {
                return;
            }

            if (propertyItem == null)
            {
                throw new ArgumentNullException("propertyItem");
            }

            if (changeState == PropertyItemChangeStates.NoChanges)
            {
                return;
            }

            PropertyEnumerator propEnum;
            Property property;
            IPropertyValue propertyValue;

            if (grid.InvokeRequired)
            {
                // The call is queued on the grid's thread and the caller does not wait. When the
                // queued call runs, it repeats all the checks above.
                grid.BeginInvoke(threadSafeUpdate, new object[] { propertyItem, changeState });
                return;
            }

            lock (lockObject)
            {
                // Items not in the current map, such as those from an earlier population, are
                // ignored.
                if (!propertyMap.TryGetValue(propertyItem, out propEnum))
                {
                    return;
                }
            }

            property = propEnum.Property;
            propertyValue = propertyItem as IPropertyValue;
            // Requested and Dependend changes refresh display values, value style and display name
            // according to the flags set in changeState.
            if (propertyItem.Modified == ModificationType.Requested ||
                propertyItem.Modified == ModificationType.Dependend)
            {
                if ((changeState & PropertyItemChangeStates.DisplayValues) == PropertyItemChangeStates.DisplayValues)
                {
                    if (propertyValue != null)
                    {
                        PropertyDisplayValueBase displayValueBase = propertyValue.PropertyControl as PropertyDisplayValueBase;
                        if (displayValueBase != null && displayValueBase.DisplayValues != null)
                        {
                            string[] displayValues = new string[displayValueBase.DisplayValues.Count];
                            displayValueBase.DisplayValues.CopyTo(displayValues, 0);
                            propEnum.Property.Value.ResetDisplayedValues(displayValues);
                        }
                    }
                }

                if ((changeState & PropertyItemChangeStates.Value) == PropertyItemChangeStates.Value)
                {
                    SetValueChangeStyle(property, propertyItem.Modified);
                    if (propertyItem.Modified == ModificationType.Requested)
                    {
                        // A Requested change marks the configuration dirty. When the item's parent
                        // is a linked group, the parent row is restyled as well, because the group
                        // shows the children's combined text.
                        configurator.SetConfigurationDirty(true);
                        if (propertyItem.Parent != null)
                        {
                            if (propertyItem.Parent is IPropertyValueGrouped)
                            {
                                if ((propertyItem.Parent as IPropertyValueGrouped).Linked)
                                {
                                    SetValueChangeStyle(propEnum.Parent.Property, propertyItem.Modified);
                                }
                            }
                        }
                    }
                    else if (propertyItem.Modified == ModificationType.Dependend)
                    {
                        // A Dependend value changed outside the editor, so the new value is pushed
                        // into the grid row before the configuration is marked dirty.
                        SetPropertyValue(property, propertyItem);
                        configurator.SetConfigurationDirty(true);
                    }
                }

                if ((changeState & PropertyItemChangeStates.DisplayName) == PropertyItemChangeStates.DisplayName)
                {
                    property.DisplayName = propertyItem.DisplayName;
                }
            }
            else if (propertyItem.Modified == ModificationType.Triggered)
            {
                // Triggered items only have their value redrawn. Buttons are singled out because
                // their in-place control must be re-pointed at the row.
                bool isButton = false;
                if (propertyValue != null && propertyValue.PropertyControl != null)
                {
                    if (propertyValue.PropertyControl is PropertyButtonCtrl)
                    {
                        isButton = true;
                    }
                }

                // Equality, not a bit test: only a change that is exactly Value on a non-button
                // takes the draw-only path. For example, Value | Enable on a non-button goes to
                // the else branch, sets the bound value, and Enable is applied further down.
                if (changeState == PropertyItemChangeStates.Value && !isButton)
                {
                    SetValueChangeStyle(propEnum.Property, ModificationType.Triggered);
                    UpdateTriggeredValue(propEnum, propertyItem);
                }
                else
                {
                    if ((changeState & PropertyItemChangeStates.Value) == PropertyItemChangeStates.Value)
                    {
                        SetPropertyValue(propEnum.Property, propertyItem);

                        if (isButton)
                        {
                            if (propEnum.Property.Selected)
                            {
                                // For a selected button row, the open in-place control is pointed
                                // back at this row and invalidated, so it repaints with the new
                                // value.
                                if (grid.InPlaceControl != null)
                                {
                                    IInPlaceControl inPlace = grid.InPlaceControl as IInPlaceControl;
                                    if (inPlace != null)
                                    {
                                        inPlace.OwnerPropertyEnumerator = propEnum;
                                        grid.InPlaceControl.Invalidate(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if ((changeState & PropertyItemChangeStates.Enable) == PropertyItemChangeStates.Enable)
            {
                // Uses the item's Enabled flag directly, not GetEnabledStateForPropertyItem, so
                // read-only rules are not applied again on this path.
                grid.EnableProperty(propEnum, propertyItem.Enabled);
            }

            if ((changeState & PropertyItemChangeStates.Range) == PropertyItemChangeStates.Range)
            {
                if (propertyValue != null)
                {
                    // Rebuilds the validator for the current range; if the range is now null,
                    // CreateValidator leaves the existing one in place.
                    CreateValidator(propertyValue, propEnum);
                }
            }

            if ((changeState & PropertyItemChangeStates.ReadOnly) == PropertyItemChangeStates.ReadOnly)
            {
                if (propertyValue != null)
                {
                    property.Value.ReadOnly = propertyValue.ReadOnly;
                }
            }

            if ((changeState & PropertyItemChangeStates.Visible) == PropertyItemChangeStates.Visible)
            {
                lock (lockObject)
                {
                    grid.ShowProperty(propEnum, propertyItem.Visible);
                }
            }
        }
        /// <summary>
        /// Draws the formatted value without setting the bound value. If formatting gives "5" and
        /// Unit is "ms", the text is "5 ms". A null item or value, or any exception while
        /// formatting, draws the failed-update constant instead.
        /// </summary>
        private void UpdateTriggeredValue(PropertyEnumerator propEnum, IPropertyItem propertyItem)
        {
            string textValue = string.Empty;

            if ((propertyItem != null) && (propertyItem.Value != null))
            {
                try
                {
                    textValue = FormatHelper.FormatValueToString(propertyItem.Value, this.configuratorContext.Language, propertyItem.DisplayValueFormat, null);
                    IPropertyValue propertyValue = propertyItem as IPropertyValue;

                    if (propertyValue != null)
                    {
                        if (!string.IsNullOrEmpty(propertyValue.Unit))
                        {
                            textValue = string.Format(this.configuratorContext.Language, "{0} {1}", textValue, propertyValue.Unit);
                        }
                    }
                }
                catch (Exception)
                {
                    textValue = PropertyConfiguratorConstants.FAILED_PROPERTY_UPDATE_STRING;
                }
            }
            else
            {
                textValue = PropertyConfiguratorConstants.FAILED_PROPERTY_UPDATE_STRING;
            }

            grid.DrawPropertyValue(propEnum, textValue);
        }
        /// <summary>
        /// Uses the value font for ordinary rows and the row font for a RootCategory. Requested
        /// gives bold, Dependend gives bold italic, None gives regular, and any other type leaves
        /// the font unchanged. A new Font is built from the current one only when its style
        /// differs; for example, bold italic with Requested becomes bold, while plain bold with
        /// Requested stays as it is.
        /// </summary>
        private static void SetValueChangeStyle(Property property, ModificationType modifyType)
        {
            Font currentFont = null;
            Font newFont = null;

            bool isRootCategory = property is RootCategory;

            if (!isRootCategory)
            {
                currentFont = property.Value.Font;
            }
            else
            {
                currentFont = property.Font;

            }

            switch (modifyType)
            {
                case ModificationType.Requested:
                    if (!currentFont.Bold || currentFont.Italic)
                    {
                        newFont = new Font(currentFont, FontStyle.Bold);
                    }
                    break;
                case ModificationType.Dependend:
                    if (!currentFont.Bold || !currentFont.Italic)
                    {
                        newFont = new Font(currentFont, FontStyle.Bold | FontStyle.Italic);
                    }
                    break;
                case ModificationType.None:
                    if (currentFont.Bold || currentFont.Italic)
                    {
                        newFont = new Font(currentFont, FontStyle.Regular);
                    }
                    break;
            }
            if (newFont != null)
            {
                if (!isRootCategory)
                {
                    property.Value.Font = newFont;
                }
                else
                {
                    property.Font = newFont;
                }
            }
        }
        /// <summary>
        /// The indexer overwrites any earlier row for the same item instead of throwing.
        /// </summary>
        private void AddPropertyItemToMap(IPropertyItem propertyItem, PropertyEnumerator propEnum)
        {
            propertyMap[propertyItem] = propEnum;
            propertyItem.PropertyItemChanged += propertyItem_PropertyItemChanged;
        }
        private void ClearPropertyMap()
        {
            lock (lockObject)
            {
                // Runs under the lock, so an Update lookup cannot interleave with the map being
                // emptied.
                foreach (IPropertyItem propertyItem in propertyMap.Keys)
                {
                    propertyItem.PropertyItemChanged -= propertyItem_PropertyItemChanged;
                }
                propertyMap.Clear();
            }
        }
        /// <summary>
        /// Item changes from any thread go through Update, which handles thread switching and
        /// filtering.
        /// </summary>
        private void propertyItem_PropertyItemChanged(object sender, PropertyItemChangedEventArgs e)
        {
            Update(e.Item, e.ChangeStates);
        }
        #region grid events

        /// <summary>
        /// For a linked group, the grid's combined value is first copied into the item. The
        /// configurator then decides: if it accepts, the configuration becomes dirty, the item is
        /// marked Requested and the row turns bold. If it rejects, the row is reset to
        /// PreviousValue, which for a group is also written back to the item.
        /// </summary>
        private void grid_PropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            PropertyEnumerator propEnum = e.PropertyEnum;

            IPropertyValue propertyValue = propEnum.Property.Tag as IPropertyValue;
            IPropertyValueGrouped propertyGroupedValue = propertyValue as IPropertyValueGrouped;
            bool isGroupedProperty = propertyGroupedValue != null;

            if (isGroupedProperty && propertyGroupedValue.Linked)
            {
                propertyGroupedValue.Value = propEnum.Property.Value.GetValue();
            }

            PropertyValueChangedEventArgs valueChangedEventArgs = new PropertyValueChangedEventArgs(propertyValue);
            configurator.OnPropertyValueChanged(valueChangedEventArgs);

            if (valueChangedEventArgs.Changed == true)
            {
                configurator.SetConfigurationDirty(true);
                // propertyValue comes from Tag as IPropertyValue and is used here without a null
                // check, so every row that raises this event must carry a value item in its Tag.
                propertyValue.Modified = ModificationType.Requested;
                SetValueChangeStyle(propEnum.Property, ModificationType.Requested);
            }
            else
            {
                PropertyValue propValue = propEnum.Property.Value;
                object value = propValue.PreviousValue;
                propValue.SetValue(value);

                if (isGroupedProperty)
                {
                    propertyGroupedValue.Value = value;
                }
            }
        }

        /// <summary>
        /// Forwards button clicks with the item from Tag; the value passed is null when Tag is not
        /// a value item.
        /// </summary>
        private void grid_PropertyButtonClickedEvent(object sender, VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs e)
        {
            IPropertyValue propertyValue = e.PropertyEnum.Property.Tag as IPropertyValue;
            PropertyButtonClickedEventArgs eventArgs = new PropertyButtonClickedEventArgs(propertyValue);
            configurator.OnPropertyButtonClicked(eventArgs);
        }

        /// <summary>
        /// Stores the expansion in the item, so the next Populate restores it through
        /// ExpandProperty with Expanded.
        /// </summary>
        private void grid_PropertyExpandedEvent(object sender, PropertyExpandedEventArgs e)
        {
            PropertyItemBase propertyBase = e.PropertyEnum.Property.Tag as PropertyItemBase;
            if (propertyBase != null)
            {
                propertyBase.Expanded = e.Expanded;
            }
        }

        /// <summary>
        /// Hyperlink clicks reuse the button-click notification and are ignored when Tag is not a
        /// value item.
        /// </summary>
        private void grid_HyperLinkPropertyClickedEvent(object sender, PropertyHyperLinkClickedEventArgs e)
        {
            IPropertyValue propertyValue = e.PropertyEnum.Property.Tag as IPropertyValue;
            if (propertyValue != null)
            {
                configurator.OnPropertyButtonClicked(new PropertyButtonClickedEventArgs(propertyValue));
            }
        }
        #endregion

        /// <summary>
        /// Value items have their bound value set. A node shown as a RootCategory gets its
        /// formatted text, but an empty result keeps the previous text. Other categories are left
        /// unchanged.
        /// </summary>
        private void SetPropertyValue(Property property, IPropertyItem propertyItem)
        {
            if (propertyItem is IPropertyValue)
            {
                property.Value.SetValue(propertyItem.Value);
            }
            else
            {
                RootCategory rootCategory = property as RootCategory;
                if (rootCategory != null)
                {
                    string valueText = FormatHelper.FormatValueToString(propertyItem.Value, configuratorContext.Language, propertyItem.DisplayValueFormat, null);
                    if (!string.IsNullOrEmpty(valueText))
                    {
                        rootCategory.ValueText = valueText;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the messacontainer to submit validation Errors
        /// </summary>
        /// <param name="propertyValue">Propertyvalue</param>
        /// <param name="validator">Validator</param>
        /// <param name="value">the invalid Value</param>
        /// <returns>BaseMessage to submit</returns>
        internal static torneTec.Common.MessageHandler.BaseMessage CreateValidationErrorMessage(IPropertyValue propertyValue, PropertyValidatorBase validator, object value)
        {
            // Range must be non-null. With NoBoundaries, a text validator gives a length message
            // with Min and any other validator gives a min-max message. Otherwise text validators
            // give the left-open length message for LeftOpen and the plain length message for
            // everything else. Non-text validators give the left-right-open message for both
            // flags, the left-open message for LeftOpen alone, and the right-open message for any
            // other boundary.
            torneTec.Common.MessageHandler.BaseMessage message = null;
            IPropertyValueRange range = propertyValue.Range;

            PropertyValueTextRangeValidator textValidator = validator as PropertyValueTextRangeValidator;

            if (range.Boundary == RangeBoundaries.NoBoundaries)
            {
                if (textValidator != null)
                {
                    message = new ValidationErrorTextLength(
                        propertyValue.DisplayName,
                        propertyValue.Range.Min);
                }
                else
                {
                    message = new ValidationErrorMinMax(value,
                        propertyValue.DisplayName,
                        propertyValue.Range.Min,
                        propertyValue.Range.Max);
                }
            }
            else
            {
                bool leftOpen = range.Boundary == RangeBoundaries.LeftOpen;
                // Both tests use equality, so LeftOpen | RightOpen sets leftRightOpen but not
                // leftOpen; a text validator with both flags therefore gets the plain length
                // message.
                bool leftRightOpen = range.Boundary == (RangeBoundaries.LeftOpen | RangeBoundaries.RightOpen);

                if (textValidator != null)
                {
                    if (leftOpen)
                    {
                        message = new ValidationErrorTextLengthLeftOpen(propertyValue.DisplayName,
                             propertyValue.Range.Min, propertyValue.Range.Max);
                    }
                    else
                    {
                        message = new ValidationErrorTextLength(
                             propertyValue.DisplayName,
                             propertyValue.Range.Min);
                    }
                }
                else if (leftRightOpen)
                {
                    message = new ValidationErrorMinMaxLefRightOpen(value, propertyValue.DisplayName,
                        propertyValue.Range.Min, propertyValue.Range.Max);
                }
                else if (leftOpen)
                {
                    message = new ValidationErrorMinMaxLeftOpen(propertyValue.DisplayName,
                        propertyValue.Range.Min, propertyValue.Range.Max, value);
                }
                else
                {
                    message = new ValidationErrorMinMaxRightOpen(propertyValue.DisplayName,
                        propertyValue.Range.Min, propertyValue.Range.Max, value);
                }
            }

            return message;
        }
        #region implement IDisposable

        /// <summary>
        /// Releases the property map and the grid event handlers.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this); //Take this object off the finalization queue and prevent finalization code for this object from executing a second time.
        }

        /// <summary>
        /// clean up 
        /// </summary>
        /// <param name="disposing">true to clean up managed resources</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed cleanup runs only on the first call with disposing true. isDisposed is set
            // in every case, so any later call does nothing.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // Clean up managed resources
                    this.ClearPropertyMap();
                    this.UnregisterEventHandler();
                    this.grid = null;
                }
            }
            this.isDisposed = true;
        }

        #endregion

        /// <summary>
        /// Signature matches Update, so threadSafeUpdate can be passed to BeginInvoke with the item
        /// and change state as arguments.
        /// </summary>
        private delegate void UpdateProperty(IPropertyItem propertyItem, PropertyItemChangeStates changeState);
    }
}
