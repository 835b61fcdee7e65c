namespace torneTec.ConfigurationDesk.PropertyConfiguration.Adapter
{
    using System.Drawing;

    /// <summary>
    /// Base class for all items that can be shown in property configurator
    /// </summary>
    public abstract class DataItemBase : IDataItem
    {
        private string name;
        private string displayName;
        private string description;
        /// <summary>
        /// -1 stands for no help entry and no image.
        /// </summary>
        private int helpId = -1;
        private bool visible = true;
        private int imageIdx = -1;
        /// <summary>
        /// Tree colours default to black on white; the value colours in PropertyItemBase default to
        /// Color.Empty.
        /// </summary>
        private Color backColor = Color.White;
        private Color foreColor = Color.Black;
        private string xmlData;
        /// <summary>
        /// Starts null, as does xmlData.
        /// </summary>
        private Font font;
        private ModificationType modified;
        /// <summary>
        /// Items start expanded and visible.
        /// </summary>
        private bool expanded = true;

        /// <summary>
        /// The display name and description both start as the name; setting Name later does not
        /// change them.
        /// </summary>
        protected DataItemBase(string name)
        {
            this.name = name;
            this.displayName = name;
            this.description = name;
        }

        /// <summary>
        /// Gets or sets the name of the property item.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the displayname of the item.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
            set
            {
                this.displayName = value;
            }
        }

        /// <summary>
        /// Gets or sets the description, which is used for the DescriptionPane and ToolTip.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// Gets or sets the help id.
        /// </summary>
        public int HelpId
        {
            get
            {
                return this.helpId;
            }
            set
            {
                this.helpId = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the item shall be visible or not.
        /// If it's not visible, it will not shown in the NavigatorTree.
        /// </summary>
        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the image must be set that image associated with this TreeNodeItem shall be displayed.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return this.imageIdx;
            }
            set
            {
                this.imageIdx = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the navigator tree item's background.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                this.backColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the navigator tree item's foreground text.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return this.foreColor;
            }
            set
            {
                this.foreColor = value;
            }
        }

        /// <summary>
        /// Gets or sets XmlData, which shall be stored for this item.
        /// </summary>
        public string XmlData
        {
            get
            {
                return this.xmlData;
            }
            set
            {
                this.xmlData = value;
            }
        }

        /// <summary>
        /// Gets or sets the font of the item.
        /// </summary>
        public Font Font
        {
            get
            {
                return this.font;
            }

            set 
            {
                this.font = value;
            }
        }

        /// <summary>
        /// Gets or sets the modified flag, which signals if and how the item has been modified.
        /// </summary>
        public ModificationType Modified
        {
            get
            {
                return this.modified;
            }

            set
            {
                this.modified = value;
            }
        }

        public bool Expanded
        {
            get
            {
                return this.expanded;
            }

            set
            {
                this.expanded = value;
            }
        }
    }
}
