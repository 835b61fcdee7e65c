/*
 * Extends the WinForms tree view so that it draws every node itself: dotted connector lines,
 * plus/minus glyphs, check boxes or state images, node images and highlighted text. It also builds
 * each node's context menu on demand from the ITreeNodeItem in the node's Tag. InitializePainting
 * computes template rectangles and offsets once, and the DrawNode handler and its Draw helpers
 * shift those templates by Indent times the node level and by the node's top edge. The field
 * contextMenuNode is shared state: mouse handlers, AfterSelect and the menu opening and closing
 * handlers move it, and CheckNodeHighlighting reads it so the right-clicked node is painted
 * highlighted while a menu is pending. Menu items are rebuilt on every opening, report clicks
 * through ContextMenuClickHandler and are disposed after a click or a cancel, and a read-only flag
 * blocks the menu from opening.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;

using torneTec.ConfigurationDesk.PropertyConfiguration.Adapter;

namespace torneTec.ConfigurationDesk.PropertyConfiguration
{
    /// <summary>
    /// Represents the tree view navigator.
    /// </summary>
    class PropertyNavigator : TreeView, IHelpProviderInternal
    {
        /// <summary>
        /// Node that currently owns the context menu and the highlight; it can differ from
        /// SelectedNode between a right-click and the menu closing, and null means the selected
        /// node is highlighted as usual.
        /// </summary>
        private TreeNode contextMenuNode;
        /// <summary>
        /// Single tooltip reused for every node hover; it is disposed in Dispose.
        /// </summary>
        private ToolTip toolTip;
        private IPropertyConfiguratorContext configuratorContext;
        /// <summary>
        /// Public callback invoked by ContextMenuItemClickedEvent with the node's item and the
        /// clicked entry's position in its ContextMenuItems list; when it is null, clicks are only
        /// cleaned up.
        /// </summary>
        public PropertyNavigator.ContextMenuItemClickedHandler ContextMenuClickHandler;

        /// <summary>
        /// Strip exposed through MenuTreeNode and disposed with the control.
        /// </summary>
        private ContextMenuStrip menuTreeNodeContextMenu;
        // This flag is used to check empty strip situation and can cancel false click issue.
        private bool readonlyStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyNavigator"/> class.
        /// </summary>
        /// <param name="configuratorContext">The configurator context.</param>
        public PropertyNavigator(IPropertyConfiguratorContext configuratorContext)
        {
            // The context is only stored here; no member of this class reads it again.
            this.configuratorContext = configuratorContext;
            this.menuTreeNodeContextMenu = new ContextMenuStrip();
            // Built-in node tooltips are turned off so that only the ToolTip shown from
            // NodeMouseHover appears.
            ShowNodeToolTips = false;
            toolTip = new ToolTip();

            // These handlers are attached to the control's own events, so they run for every tree,
            // whether drawn by the system or by the owner; DrawNode only fires once
            // InitializePainting switches to owner drawing.
            NodeMouseHover += new TreeNodeMouseHoverEventHandler(PropertyNavigator_NodeMouseHover);
            DrawNode += new DrawTreeNodeEventHandler(PropertyNavigator_DrawNode);
            AfterCollapse += new TreeViewEventHandler(PropertyNavigator_AfterCollapse);
            AfterExpand += new TreeViewEventHandler(PropertyNavigator_AfterExpand);
            AfterSelect += new TreeViewEventHandler(PropertyNavigator_AfterSelect);

        }

        /// <summary>
        /// Treats the changed ReadOnly event of the dialog.
        /// </summary>
        /// <param name="sender">object.</param>
        /// <param name="e">DialogReadOnlyStatusChangedEventArgs.</param>
        internal void DialogReadOnlyStatusChanged(object sender, DialogReadOnlyStatusChangedEventArgs e)
        {
            // Only the latest value is kept; ContextMenuStrip_Opening reads it each time a menu is
            // about to open.
            readonlyStatus = e.ReadOnly;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.TreeView.BeforeExpand"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.TreeViewCancelEventArgs"/> that contains the event data.</param>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            // Intercepts only the first expand request for a node whose tag is an ITreeNodeItem:
            // the item's Expanded flag is set and the native expansion is cancelled. A later
            // request, when Expanded is already true, passes through unchanged.
            if (e.Node != null)
            {
                Adapter.ITreeNodeItem nodeItem = e.Node.Tag as Adapter.ITreeNodeItem;

                if (nodeItem != null)
                {
                    if (nodeItem.Expanded == false)
                    {
                        nodeItem.Expanded = true;
                        e.Cancel = true;
                    }
                }
            }

            // The base call still runs when the expansion was cancelled, so BeforeExpand
            // subscribers see Cancel already set to true.
            base.OnBeforeExpand(e);
        }

        private void PropertyNavigator_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            // The tooltip is placed relative to the node's bounds, moved right by twice the node
            // height and down 16 pixels; for a 16-pixel-high node at (40, 32) it appears at (72,
            // 48).
            Point toolTipLocation = e.Node.Bounds.Location;
            toolTipLocation.Offset(e.Node.Bounds.Height *2, 16);
            // The tooltip closes on its own after the NODE_TOOLTIP_AUTOPOPDELAY constant.
            this.toolTip.Show(e.Node.ToolTipText, this, toolTipLocation, PropertyConfiguratorConstants.NODE_TOOLTIP_AUTOPOPDELAY);
        }

        /// <summary>
        /// Gets the context menu taht depends on the structure tree node.
        /// </summary>
        /// <value>The context menu.</value>
        internal ContextMenuStrip MenuTreeNode
        {
            get
            {
                // Returns the strip that was created in the constructor; the same instance is
                // returned every time.
                return this.menuTreeNodeContextMenu;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Windows focuses the tree on a right-button press before this is raised; Mono does not.
            if (e.Button == MouseButtons.Right)
            {
                // Giving focus first lets the Focused check below pass for a right-click on a tree
                // that was not yet focused.
                this.Focus();
            }
            // First check that the parent control has focus.
            if (this.Focused)
            {
                // Pressing on the expand glyph, the indent or the row space right of the text does
                // not move contextMenuNode; only a press on the label or the image does.
                TreeViewHitTestInfo hitTest = HitTest(e.Location);
                if (hitTest.Node != null)
                {
                    // only consider clicks on the node label or the node image
                    if (    (hitTest.Location == TreeViewHitTestLocations.Label) 
                        ||  (hitTest.Location == TreeViewHitTestLocations.Image))
                    {
                        // This runs before the base call, so MouseDown subscribers and the later
                        // menu opening already see the pressed node as the context node.
                        this.contextMenuNode = hitTest.Node;
                    }
                }
            }
            // The base handler runs even when the tree does not have focus, so only the
            // context-node tracking depends on focus.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseMove"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hot-tracking of check boxes: the box under the pointer is redrawn in its hot state,
            // and the box the pointer just left is redrawn in its normal state.
            if (this.CheckBoxes)
            {
                // Only a hit on the state image area counts as being over a check box; anywhere
                // else leaves hitNode null.
                TreeViewHitTestInfo ht = this.HitTest(e.X, e.Y);
                TreeNode hitNode = null;
                if (ht.Location == TreeViewHitTestLocations.StateImage)
                {
                    hitNode = this.GetNodeAt(e.X, e.Y);
                    if (hitNode != null)
                    {
                        // The template from InitializePainting is shifted by one Indent per level
                        // and by the node's top; for example, at Level 2 with Indent 19 it moves
                        // 38 pixels right.
                        Rectangle rect = this.rectCheckBox;
                        rect.Offset(this.Indent * hitNode.Level, hitNode.Bounds.Top);
                        // Drawing errors are swallowed so that a failed repaint never breaks mouse
                        // handling.
                        try
                        {
                            using (Graphics gr = this.CreateGraphics())
                            {
                                CheckBoxState cbs = CheckBoxState.UncheckedHot;//UncheckedPressed is not used here cause it moves when pressed.
                                if (hitNode.Checked)
                                {
                                    cbs = CheckBoxState.CheckedHot;//CheckedPressed is not used here cause it moves when pressed.
                                }
                                CheckBoxRenderer.DrawCheckBox(gr, rect.Location, cbs);
                            }
                        }
                        catch (Exception)
                        { }
                    }
                }
                // Fires when the pointer has left the previously hot box, whether for another box
                // or for no box at all.
                if (this.nodehotCheckBox != null && this.nodehotCheckBox != hitNode)
                {
                    try
                    {
                        using (Graphics gr = this.CreateGraphics())
                        {
                            Rectangle rect = this.rectCheckBox;
                            rect.Offset(this.Indent * this.nodehotCheckBox.Level, this.nodehotCheckBox.Bounds.Top);
                            CheckBoxState cbs = CheckBoxState.UncheckedNormal;
                            if (this.nodehotCheckBox.Checked)
                            {
                                cbs = CheckBoxState.CheckedNormal;
                            }
                            CheckBoxRenderer.DrawCheckBox(gr, rect.Location, cbs);
                        }
                    }
                    catch (Exception)
                    { }
                }
                
                // Remembered so the next move can restore this box; it becomes null whenever the
                // pointer is not over a check box.
                this.nodehotCheckBox = hitNode;
            }
            // After the base handler, the highlight is pulled back from a stale context node to
            // the selected node whenever the pointer moves over any node.
            base.OnMouseMove(e);

            // add one more condition so as to detect whether when right clicking 
            // moving cursor right after the node triggered node highlight changed.
            // if current selected contextMenuNode selected tree node by double click
            // the mouse over event will reset the conttextMenuNode's highlight.
            if (this.GetNodeAt(e.Location) != null && this.SelectedNode != null
                && this.contextMenuNode != this.SelectedNode)
            {
                // Kept so the node that loses the highlight can be repainted after contextMenuNode
                // moves.
                TreeNode prevContextNode = this.contextMenuNode;
                // re-located the node.
                this.contextMenuNode = this.SelectedNode;

                try
                {
                    using (Graphics gr = this.CreateGraphics())
                    {
                        // The state passed here lacks the Selected flag, so CheckNodeHighlighting
                        // highlights a node only if it equals contextMenuNode. The selected node
                        // is therefore painted highlighted and the previous context node plain.
                        // The empty rectangle does not matter because DrawNodeText computes its
                        // own bounds.
                        DrawNodeText(new DrawTreeNodeEventArgs(gr, this.SelectedNode, new Rectangle(), TreeNodeStates.Indeterminate));
                        DrawNodeText(new DrawTreeNodeEventArgs(gr, prevContextNode, new Rectangle(), TreeNodeStates.Indeterminate));
                    }
                }
                catch (Exception)
                { }
            }
        }


        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The node under the pointer is looked up at any position on the row, not only on the
            // label.
            TreeNode item = this.GetNodeAt(e.Location);
            // A right-button release keeps a pending context node only when it has menu entries.
            // If the node under the pointer carries an ITreeNodeItem with a null or empty
            // ContextMenuItems list, the highlight snaps back to the selected node. A right-click
            // on empty space, or on a node without an ITreeNodeItem tag, leaves contextMenuNode
            // where it is.
            if (MouseButtons.Right == e.Button)
            {
                // little different from the old method that adding one compare on right button.
                if (this.contextMenuNode != this.SelectedNode)
                {
                    // Without a node under the pointer there is no item to inspect, so
                    // contextMenuNode stays unchanged.
                    if (item != null)
                    {
                        //when rightclick the item, if item is button or editable progress bar, it will 
                        //has its own context menu strip it won't us this one, bypass it
                        Adapter.ITreeNodeItem treeNodeItem = item.Tag as Adapter.ITreeNodeItem;

                        // The second check of ContextMenuItems against null repeats the first one;
                        // the condition is true exactly when the list is null or has no elements.
                        if (treeNodeItem != null
                            && (treeNodeItem.ContextMenuItems == null
                                || (treeNodeItem.ContextMenuItems != null && treeNodeItem.ContextMenuItems.Count <= 0)))
                        {
                            // Menu-less nodes do not keep the highlight after the release.
                            this.contextMenuNode = this.SelectedNode;
                        }
                    }
                }
            }
            else if (MouseButtons.Left == e.Button)
            {
                // context menu should never stays when clicking that the user is interested to change something.
                this.contextMenuNode = this.SelectedNode;
            }

            // contextMenuNode is already updated when MouseUp subscribers run.
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseDoubleClick"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            //enhance previous context menu selected update
            if (this.contextMenuNode != null && this.contextMenuNode.ImageIndex < 0)
            {
                // Invalidating the bounds makes DrawNode repaint the row, so the highlight follows
                // the latest contextMenuNode. This is done only for nodes without an image index
                // of zero or above.
                this.Invalidate(this.contextMenuNode.Bounds, false);
            }

            // The same repaint is done for the selected node, again only when its ImageIndex is
            // negative.
            if (this.SelectedNode != null && this.SelectedNode.ImageIndex < 0)
            {
                // Draw the context menu again!
                this.Invalidate(this.SelectedNode.Bounds, false);
            }

            // The base call raises MouseDoubleClick after the repaints have been queued.
            base.OnMouseDoubleClick(e);
        }

        #region -=TreeView Events Treatment=-

        private void PropertyNavigator_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Any selection, whether by mouse, keyboard or code, makes the new node the context
            // node, which ends any pending right-click highlight.
            this.contextMenuNode = e.Node;
        }

        #endregion

        #region --ContextMenu Related Treatment--

        /// <summary>
        /// Called when [opening].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        internal void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // While read-only, opening is cancelled before anything is built, so an empty strip
            // cannot appear and stale items from the last opening are left untouched.
            if (this.readonlyStatus)
            {
                //false strip issue added here in order to
                //disable strip opening for readonly case.
                e.Cancel = true;
                // contextMenuNode is deliberately left unchanged in the read-only case.
                return;
            }
            //only if rightclick on the very node the cutom property will change
            if (this.contextMenuNode == null)
            {
                // Falls back to the selected node when nothing was right-clicked, for example when
                // the menu is opened from the keyboard.
                this.contextMenuNode = this.SelectedNode;
            }

            // With no context node and no selection, nothing is built and the incoming Cancel
            // value is kept.
            if (this.contextMenuNode != null)
            {
                // Items from any earlier opening are cleared before this opening's items are
                // built.
                this.contextMenuNode.ContextMenuStrip.Items.Clear();
                // Nodes whose tag is not an ITreeNodeItem keep an empty strip.
                Adapter.ITreeNodeItem nodeItem = this.contextMenuNode.Tag as Adapter.ITreeNodeItem;

                if (nodeItem != null)
                {
                    // Cancel is set to false only when at least one entry was added; otherwise the
                    // incoming value stands.
                    if (nodeItem.ContextMenuItems != null && nodeItem.ContextMenuItems.Count > 0)
                    {
                        // One menu entry is created for each string, in list order. Duplicate
                        // strings produce entries with the same Text, and IndexOf later reports
                        // the first occurrence for either of them.
                        foreach (string ItemString in nodeItem.ContextMenuItems)
                        {
                            ToolStripMenuItem mi = new ToolStripMenuItem();
                            mi.Text = ItemString;
                            mi.Name = ItemString;
                            mi.AutoToolTip = true;
                            // The item stores the node item it belongs to, so the click handler
                            // does not depend on contextMenuNode, which may change before the
                            // click.
                            mi.Tag = nodeItem;
                            // This subscription is removed again in CleanUpContextMenu, where the
                            // item is disposed.
                            mi.Click += new EventHandler(ContextMenuItemClickedEvent);
                            this.contextMenuNode.ContextMenuStrip.Items.Add(mi);
                        }
                        // An explicit false overrides a Cancel that the caller may have preset.
                        e.Cancel = false;
                    }
                }
            }
        }

        /// <summary>
        /// Occures when user cancel the context menu.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.ToolStripDropDownClosingEventArgs"/> instance containing the event data.</param>
        internal void ContextMenuStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Closing always returns the highlight to the selected node, whatever the close
            // reason.
            this.contextMenuNode = this.SelectedNode;
            // When the menu closes because an item was clicked, cleanup is left to
            // ContextMenuItemClickedEvent. Disposing the items here would remove the clicked item
            // before its Click handler ran.
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                // A sender that is not a ContextMenuStrip gives null, and CleanUpContextMenu then
                // does nothing.
                ContextMenuStrip cs = sender as ContextMenuStrip;
                CleanUpContextMenu(cs);
            }
        }

        /// <summary>
        /// Unhooks and disposes every item of the strip after a click or a cancel, so the next
        /// Opening starts from an empty strip.
        /// </summary>
        private void CleanUpContextMenu(ContextMenuStrip cs)
        {
            if (cs != null)
            {
                // Walks from the last item down, so items leaving the collection during disposal
                // do not shift the ones still to be visited.
                for (int index = cs.Items.Count-1; index >= 0; index--)
                {
                    // The direct cast expects every entry to be a ToolStripMenuItem, as built in
                    // ContextMenuStrip_Opening.
                    ToolStripMenuItem Item = (ToolStripMenuItem)cs.Items[index];

                    if (Item != null)
                    {
                        // A new delegate for the same method and instance compares equal, so this
                        // removes the handler that Opening attached.
                        Item.Click -= new EventHandler(ContextMenuItemClickedEvent);
                        Item.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Translates a menu click into a ContextMenuClickHandler call, then disposes the strip's
        /// items.
        /// </summary>
        private void ContextMenuItemClickedEvent(object sender, EventArgs e)
        {
            // The as-cast makes the handler ignore senders that are not menu items.
            ToolStripMenuItem Item = sender as ToolStripMenuItem;
            if (Item != null)
            {
                Adapter.ITreeNodeItem nodeItem = Item.Tag as Adapter.ITreeNodeItem;
                int index;

                if (nodeItem != null)
                {
                    // The position is recovered by matching the item text against the node's
                    // current list. Text that is no longer in the list gives -1, and a duplicate
                    // gives its first position.
                    index = nodeItem.ContextMenuItems.IndexOf(Item.Text);
                    // With no handler attached, the click only leads to cleanup.
                    if (this.ContextMenuClickHandler != null)
                    {
                        this.ContextMenuClickHandler(nodeItem, index);
                    }
                }

                // The parent strip is taken from the clicked item itself and cleaned even when the
                // item's tag was not an ITreeNodeItem.
                ContextMenuStrip cs = (ContextMenuStrip)Item.GetCurrentParent();
                // Disposing here also removes the clicked item, so it must be the last use of the
                // item in this handler.
                CleanUpContextMenu(cs);                
            }
        }

        #region IHelpProviderInternal Members

        /// <summary>
        /// Gets the help index e.g. used by an help provider.
        /// </summary>
        /// <returns>Help index of the selected node or -1.</returns>
        public int GetHelpIndex()
        {
            // -1 is returned when nothing is selected or when the selected node's tag is not an
            // ITreeNodeItem.
            int ret = -1;
            if (this.SelectedNode != null)
            {
                Adapter.ITreeNodeItem nodeItem = this.SelectedNode.Tag as Adapter.ITreeNodeItem;

                if (nodeItem != null)
                {
                    // The value is passed through as stored on the item, with no range check.
                    ret = nodeItem.HelpId;
                }
            }
            return ret;
        }

        #endregion

        #endregion

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.GotFocus"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            // On focus, the tree registers itself with its top-level window if that window
            // implements IActiveControl; otherwise only the base behaviour runs.
            Control ctl = TopLevelControl;
            if (ctl != null)
            {
                IActiveControl iAct = ctl as IActiveControl;
                if (iAct != null)
                {
                    iAct.SetActiveControl(this);
                }
            }

            // Registration happens before GotFocus subscribers run.
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Initializes the drawing mode.
        /// </summary>
        public void InitializePainting()
        {
            // Must run before nodes are drawn by the owner: it switches the tree to OwnerDrawAll
            // and fills the layout fields that every Draw helper offsets. It reads CheckBoxes,
            // StateImageList and ImageList, and may change Indent and ImageList.ImageSize, so
            // those properties should be assigned first; changing them later leaves the rectangles
            // stale until it is called again.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
            this.UpdateStyles();

            // From here on the DrawNode handler paints every part of each node, not only the text.
            this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            this.ResizeRedraw = false;

            // These offsets start with the values for manual glyph drawing and are replaced below
            // when visual-style glyphs are available.
            this.intglyphOffset = PropertyConfiguratorConstants.NAVIGATOR_LEFTINDENT_OWNERDRAWN_GLYPH;
            this.intlineOffset = PropertyConfiguratorConstants.NAVIGATOR_LINEOFFSET_OWNERDRAWN;
            int ilinex = 0, ichkboxx = 0;

            // get the size of the checkbox from a glyph size cause it can vary with the display manager and app settings

            Size szchkbox = new Size(13, 13);
            // 13 by 13 stays the size when the graphics cannot be created or the renderer throws.
            try
            {
                using (Graphics gr = this.CreateGraphics())
                {
                    szchkbox = CheckBoxRenderer.GetGlyphSize(gr, CheckBoxState.CheckedNormal);
                }
            }
            catch (Exception)
            { }

            //set statemagelist and indent

            if (this.StateImageList != null || this.CheckBoxes)
            {
                // With check boxes or state images, node images are forced to 16 by 16 and the
                // indent is set to NAVIGATOR_BASEINDENT, so each column lines up with the
                // rectangles computed below.
                if (ImageList != null)
                {
                    this.ImageList.ImageSize = new Size(16, 16);
                }
                // This Indent then drives every per-level offset in the Draw helpers and in
                // OnMouseMove.
                this.Indent = PropertyConfiguratorConstants.NAVIGATOR_BASEINDENT;
            }

            //VisualStyleinformation

            bool blneedvsemulation = false;

            try
            {
                // Theme renderers are used only when visual styles are active and both glyph
                // states and the check box element are defined; a missing element or a renderer
                // exception falls back to the manually drawn box.
                if (VisualStyleRenderer.IsSupported && Application.RenderWithVisualStyles
                    && VisualStyleRenderer.IsElementDefined(VisualStyleElement.TreeView.Glyph.Closed)
                    && VisualStyleRenderer.IsElementDefined(VisualStyleElement.TreeView.Glyph.Opened)
                    && VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.CheckedNormal))
                {
                    // Existing renderers are reused across calls.
                    if (this.rendererTreeGlyphExpanded == null)
                    {
                        this.rendererTreeGlyphExpanded = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
                    }

                    if (this.rendererTreeGlyphCollapsed == null)
                    {
                        this.rendererTreeGlyphCollapsed = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
                    }
                    this.intglyphOffset = PropertyConfiguratorConstants.NAVIGATOR_LEFTINDENT_VISUALSTYLES_GLYPH;
                    this.intlineOffset = PropertyConfiguratorConstants.NAVIGATOR_LINEOFFSET_VISUALSTYLES;

                    // Marks that the renderers created or kept above may stay.
                    blneedvsemulation = true;
                }
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException)
            {
            }

            // Without theme support both renderers are cleared, which makes DrawPlusMinus draw the
            // square box with plus or minus itself.
            if (!blneedvsemulation)
            {
                // Clearing both matters because DrawPlusMinus only uses the renderers when neither
                // is null.
                this.rendererTreeGlyphExpanded = null;
                this.rendererTreeGlyphCollapsed = null;
            }

            int glyphLeft = this.intglyphOffset;
            int glyphTop = PropertyConfiguratorConstants.NAVIGATOR_TOPINDENT_GLYPH;
            int imagewidth = 0, imageheight = 0;

            if (this.ImageList != null)
            {
                imagewidth = this.ImageList.ImageSize.Width;
                imageheight = this.ImageList.ImageSize.Height;
                // Images taller or shorter than 16 pixels, when no check box or state image column
                // is shown, move the glyph down to three fifths of the height difference. For a
                // 24-pixel image, glyphTop is (24 minus the glyph height) times 3, divided by 5.
                if (this.ImageList.ImageSize.Height != 16 && !this.CheckBoxes && this.StateImageList == null)
                {
                    glyphTop = ((this.ImageList.ImageSize.Height - PropertyConfiguratorConstants.NAVIGATOR_GLYPH_HEIGHT) * 3) / 5;
                }
            }

            // Template for the expand glyph at level 0 and row top 0; DrawPlusMinus shifts it per
            // node.
            this.rectPlusMinus = new Rectangle(glyphLeft, glyphTop, PropertyConfiguratorConstants.NAVIGATOR_GLYPH_WIDTH, PropertyConfiguratorConstants.NAVIGATOR_GLYPH_HEIGHT);

            // The check box, state image and image columns start 8 pixels short of one indent to
            // the right of the connector line.
            ilinex = this.intlineOffset + this.Indent - 8;
            ichkboxx = ilinex;

            // Places the check box at the bottom of a 16-pixel row: the default 13-pixel glyph
            // starts at y = 3. It is then nudged by the two NAVIGATOR_CHECKBOXOFFSET constants.
            this.rectCheckBox = new Rectangle(ilinex, 16 - szchkbox.Height, szchkbox.Width, szchkbox.Height);
            this.rectCheckBox.Offset(PropertyConfiguratorConstants.NAVIGATOR_CHECKBOXOFFSET_LEFT, PropertyConfiguratorConstants.NAVIGATOR_CHECKBOXOFFSET_TOP);

            // Node images move one state-image width to the right when a check box or state image
            // column is present; otherwise they share the column start.
            if (this.StateImageList != null || this.CheckBoxes)
            {
                ichkboxx = ilinex + PropertyConfiguratorConstants.NAVIGATOR_STATEIMAGE_SIZE;
            }

            // The state image and node image templates start at row top 0, and their Y is added
            // per node from the node bounds.
            this.rectStateImage = new Rectangle(ilinex, 0, PropertyConfiguratorConstants.NAVIGATOR_STATEIMAGE_SIZE, PropertyConfiguratorConstants.NAVIGATOR_STATEIMAGE_SIZE);
            this.rectImage = new Rectangle(ichkboxx, 0, imagewidth, imageheight);
        }

        private void PropertyNavigator_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Repaints the node's row so the glyph shows the new expanded state; the false
            // argument leaves child controls alone.
            this.Invalidate(e.Node.Bounds, false);
        }

        private void PropertyNavigator_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Same row repaint as after expanding, for the collapsed glyph.
            this.Invalidate(e.Node.Bounds, false);
        }

        /// <summary>
        /// Decides whether a node is painted with highlight colours. A selected node is highlighted
        /// only while it is also the context node or no context node exists, and an unselected node
        /// is highlighted when it is the context node. So after right-clicking B while A is
        /// selected, B shows the highlight and A is drawn plain.
        /// </summary>
        private bool CheckNodeHighlighting(DrawTreeNodeEventArgs e)
        {
            bool ret = false;

            /// we have only one node selected, so 'right selection' is the only possible condition
            /// If the node is either selected by left or right button mouse click, we need to show it as selected
            if ((e.State & TreeNodeStates.Selected) != 0)
            {
                // A null contextMenuNode keeps the normal selection highlight.
                if (e.Node == this.contextMenuNode || this.contextMenuNode == null)
                {
                    ret = true;
                }
            }
            // This branch lets a right-clicked node that is not selected take the highlight.
            if ((e.State & TreeNodeStates.Selected) == 0 && e.Node == this.contextMenuNode)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Paints one node in layers: connector lines and glyph, then either a check box or a state
        /// image (check boxes win when both are set), then the node image, then the text.
        /// </summary>
        private void PropertyNavigator_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node != null)
            {
                Rectangle nodeBounds = e.Node.Bounds;
                // Nodes with empty bounds, such as nodes inside a collapsed parent, are skipped
                // entirely.
                if (nodeBounds.IsEmpty)
                {
                    return;
                }

                nodeBounds = e.Node.Bounds;
                // Zero-width or zero-height rows are skipped as well.
                if (nodeBounds.Width > 0)
                {
                    if (e.Node.Bounds.Height > 0)
                    {
                        // Drawn first so the images and text painted afterwards sit on top of the
                        // lines.
                        this.DrawPlusMinus(e);

                        if (this.CheckBoxes)
                        {
                            this.DrawCheckBox(e);
                        }
                        else if (this.StateImageList != null)
                        {
                            this.DrawStateImage(e);
                        }

                        if (this.ImageList != null)
                        {
                            this.DrawImage(e);
                        }

                        // Text is drawn last so its highlight background covers nothing else in
                        // the row.
                        DrawNodeText(e);
                    }
                }
            }
        }

        /// <summary>
        ///     Draws the plus/minus images to the control
        /// </summary>
        /// <param name="e">The event data</param>
        private void DrawPlusMinus(DrawTreeNodeEventArgs e)
        {
            // Any drawing error is swallowed, so a failure leaves the lines or glyph missing for
            // that paint only.
            try
            {
                using (Pen dashLinePen = new Pen(Color.FromKnownColor(KnownColor.ControlDark)))
                {
                    Rectangle rect;
                    // All connector lines use the same dotted pen in the ControlDark colour.
                    dashLinePen.DashStyle = DashStyle.Dot;

                    // The vertical line for this node sits one Indent further right per level,
                    // starting at intlineOffset.
                    int ilinex = this.intlineOffset + this.Indent * e.Node.Level;

                    //draw the straight vertical line
                    Point pnt1 = new Point(ilinex, e.Bounds.Top);
                    // pnt2 is the row's vertical middle, where the horizontal connector meets the
                    // vertical line.
                    Point pnt2 = new Point(ilinex, e.Bounds.Top + e.Bounds.Height / 2);
                    // pnt3 is the row's bottom edge, where the line continues into the next
                    // sibling's row.
                    Point pnt3 = new Point(ilinex, e.Bounds.Top + e.Bounds.Height);

                    // The very first root node gets no line above its midpoint, since nothing
                    // precedes it.
                    if (this.Nodes[0] != e.Node)
                    {
                        // Every other node has the line drawn from the row top down to its middle.
                        e.Graphics.DrawLine(dashLinePen, pnt1, pnt2);
                    }

                    // The lower half is drawn only when a sibling follows, so the last child's
                    // line ends at its middle.
                    if (e.Node.NextNode != null)
                    {
                        // This joins the midpoint to the row's bottom edge and so to the next
                        // sibling's row.
                        e.Graphics.DrawLine(dashLinePen, pnt2, pnt3);
                    }

                    //draw the horizontal line
                    Point pnt00 = new Point(this.intlineOffset, e.Bounds.Top);
                    // pnt00 and pnt01 span the full row height at one ancestor column, starting
                    // with the root column.
                    Point pnt01 = new Point(this.intlineOffset, e.Bounds.Bottom);
                    // Draws the pass-through lines for ancestors: at each depth level above this
                    // node, a full-height line is drawn when the ancestor at that depth has a
                    // following sibling. A level-3 node whose grandparent has a next sibling gets
                    // a line at column 1.
                    int level = 0;
                    for (level = 0; level < e.Node.Level; level++)
                    {
                        // CheckParentsSibling walks up to the ancestor at this depth before
                        // testing for a following sibling.
                        if (CheckParentsSibling(e.Node, level))
                        {
                            // A full-height segment continues the ancestor's line past this row.
                            e.Graphics.DrawLine(dashLinePen, pnt00, pnt01);
                        }
                        // Both points move right by one Indent to the next ancestor column.
                        pnt01.X += this.Indent;
                        pnt00.X += this.Indent;
                    }

                    // The connector runs 8 pixels short of one indent, ending where
                    // InitializePainting starts the check box and image columns.
                    Point connectorEnd = new Point(pnt2.X + this.Indent - 8, pnt2.Y);
                    e.Graphics.DrawLine(dashLinePen, pnt2, connectorEnd);

                    //nodes expanded state oO_o

                    if (e.Node.Nodes != null && e.Node.Nodes.Count > 0)
                    {
                        // Only nodes with children get a glyph, placed by offsetting the template
                        // by level and row top.
                        rect = this.rectPlusMinus;
                        rect.Offset(this.Indent * e.Node.Level, e.Node.Bounds.Top);
                    
                        // Theme drawing is used only when InitializePainting kept both renderers.
                        if (this.rendererTreeGlyphCollapsed != null
                            && this.rendererTreeGlyphExpanded != null)
                        {
                            if (e.Node.IsExpanded)
                            {
                                // The theme's opened glyph shows that the node's children are
                                // visible.
                                this.rendererTreeGlyphExpanded.DrawBackground(e.Graphics, rect);
                            }
                            else
                            {
                                // The theme's closed glyph shows that the children are hidden.
                                this.rendererTreeGlyphCollapsed.DrawBackground(e.Graphics, rect);
                            }
                        }
                        else
                        {
                            // Shrinking by one pixel keeps the rectangle outline, which
                            // DrawRectangle draws one pixel wider and taller, inside the glyph
                            // area.
                            rect.Size -= new Size(1, 1);
                            // The white fill covers the dotted lines drawn underneath the box.
                            e.Graphics.FillRectangle(Brushes.White, rect);

                            // The border uses the GrayText colour, in a pen disposed right after
                            // drawing.
                            using (Pen pen = new Pen(Color.FromKnownColor(KnownColor.GrayText)))
                            {
                                e.Graphics.DrawRectangle(pen, rect);
                            }

                            // The horizontal bar is inset 2 pixels from each side at the box's
                            // vertical middle.
                            Point lp = new Point(rect.Left + 2, rect.Top + rect.Height / 2);
                            // lp and rp mark the left and right ends of that bar.
                            Point rp = new Point(rect.Right - 2, rect.Top + rect.Height / 2);

                            // An expanded node shows only the horizontal bar, a minus sign.
                            if (e.Node.IsExpanded == true)
                            {
                                // The minus sign is drawn in solid black.
                                e.Graphics.DrawLine(Pens.Black, lp, rp);
                            }
                            else
                            {
                                // A collapsed node adds a vertical bar, also inset 2 pixels, to
                                // form a plus sign.
                                Point tp = new Point(rect.Left + rect.Width / 2, rect.Top + 2);
                                // tp and bp mark the top and bottom ends of the vertical bar.
                                Point bp = new Point(rect.Left + rect.Width / 2, rect.Bottom - 2);

                                // The horizontal stroke of the plus sign.
                                e.Graphics.DrawLine(Pens.Black, lp, rp);
                                // The vertical stroke of the plus sign.
                                e.Graphics.DrawLine(Pens.Black, tp, bp);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Paints a node's label and its background; OnMouseMove also calls it directly to repaint
        /// highlights outside a paint cycle.
        /// </summary>
        private void DrawNodeText(DrawTreeNodeEventArgs e)
        {
            try
            {
                // The node's own colours are used unless it is highlighted; an unset node colour
                // leaves the control's colours in effect.
                Color forecolor = e.Node.ForeColor;
                Color backcolor = e.Node.BackColor;

                // Highlighted nodes switch to the system highlight colours.
                if (CheckNodeHighlighting(e))
                {
                    // Node highlighting color choice oO_o
                    forecolor = SystemColors.HighlightText;
                    // The highlight background uses the system Highlight colour.
                    backcolor = SystemColors.Highlight;
                }

                // The text rectangle is computed from the node itself, not from e.Bounds, which is
                // why callers may pass an empty rectangle.
                Rectangle nodebounds = this.NodeBounds(e.Node);

                // Measured separately from the rectangle, so the background covers the text width
                // without NodeBounds' extra margin.
                int stringlength = GetStringLength(e.Node);

                // Draw rectangle
                using (SolidBrush backcolorbrush = new SolidBrush(backcolor))
                {
                    // Only the text width is filled, so the highlight does not stretch to the
                    // control's right edge.
                    e.Graphics.FillRectangle(backcolorbrush, nodebounds.Left, nodebounds.Top, stringlength, nodebounds.Height);
                }

                //draw text
                Font nodefont = e.Node.NodeFont;
                // A node without its own font uses the control's font, the same choice
                // GetStringLength makes when measuring.
                if (nodefont == null)
                {
                    // The control's font is used for drawing as well as for measuring.
                    nodefont = this.Font;
                }

                // The text is centred vertically in the node rectangle and drawn in the foreground
                // colour chosen above.
                TextRenderer.DrawText(e.Graphics, e.Node.Text, nodefont, nodebounds, forecolor, TextFormatFlags.VerticalCenter);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Draws the node's state image, or a dotted placeholder line when the index is negative or
        /// out of range for the list.
        /// </summary>
        private void DrawStateImage(DrawTreeNodeEventArgs e)
        {
            try
            {
                // The template from InitializePainting is shifted by level and row top.
                Rectangle rect = this.rectStateImage;
                rect.Offset(e.Node.Level * this.Indent, e.Node.Bounds.Top);

                // The index is checked against the list size so a stale StateImageIndex draws the
                // placeholder instead of throwing.
                if (this.StateImageList != null && e.Node.StateImageIndex >= 0 && this.StateImageList.Images.Count > e.Node.StateImageIndex)
                {
                    // The image is stretched into the template rectangle.
                    e.Graphics.DrawImage(this.StateImageList.Images[e.Node.StateImageIndex], rect);
                }
                else
                {
                    // A missing state image still gets the dotted placeholder at its position.
                    this.DrawImageLine(e.Graphics, rect);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Draws the node's check box in its hot state while the mouse cursor is over it, otherwise
        /// in its normal state.
        /// </summary>
        private void DrawCheckBox(DrawTreeNodeEventArgs e)
        {
            try
            {
                // Starts from the unchecked, not-hot state, which applies unless a later branch
                // changes it.
                CheckBoxState cbs = CheckBoxState.UncheckedNormal;
                bool blNodeHot = false;
                Rectangle rect = this.rectCheckBox;
                // The template is shifted by level and row top, matching the rectangle OnMouseMove
                // uses for hot tracking.
                rect.Offset(this.Indent * e.Node.Level, e.Node.Bounds.Top);

                // The cursor position is in screen coordinates, so it is converted to client
                // coordinates before testing.
                if (rect.Contains(this.PointToClient(Cursor.Position)))
                {
                    // A cursor inside the box marks it as hot.
                    blNodeHot = true;
                }

                // Each of the four combinations of checked and hot maps to one CheckBoxState.
                if (e.Node.Checked)
                {
                    if (blNodeHot)
                    {
                        cbs = CheckBoxState.CheckedHot;
                    }
                    else
                    {
                        cbs = CheckBoxState.CheckedNormal;
                    }
                }
                else
                {
                    if (blNodeHot)
                    {
                        cbs = CheckBoxState.UncheckedHot;
                    }
                    else
                    {
                        cbs = CheckBoxState.UncheckedNormal;
                    }
                }
                // CheckBoxRenderer uses the current visual style when one is active.
                CheckBoxRenderer.DrawCheckBox(e.Graphics, rect.Location, cbs);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Draws the node image from ImageList, or a dotted placeholder line when ImageIndex is
        /// negative or past the end of the list.
        /// </summary>
        private void DrawImage(DrawTreeNodeEventArgs e)
        {
            try
            {
                // The image template is shifted by level and row top.
                Rectangle rect = this.rectImage;
                rect.Offset(this.Indent * e.Node.Level, e.Node.Bounds.Top);

                // The same range check as for state images guards against a stale index.
                if (this.ImageList != null && e.Node.ImageIndex >= 0 && this.ImageList.Images.Count > e.Node.ImageIndex)
                {
                    // The image is stretched into the template rectangle.
                    e.Graphics.DrawImage(this.ImageList.Images[e.Node.ImageIndex], rect);
                }
                else
                {
                    // A missing image still gets the dotted placeholder in its column.
                    this.DrawImageLine(e.Graphics, rect);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Draws a dotted horizontal line through the vertical middle of the rectangle, inset 3
        /// pixels at each end, so an empty image slot continues the connector.
        /// </summary>
        private void DrawImageLine(Graphics gr, Rectangle rect)
        {
            try
            {
                using (Pen p = new Pen(Color.FromKnownColor(KnownColor.ControlDark)))
                {
                    p.DashStyle = DashStyle.Dot;
                    // For a 16-by-16 rectangle at (10, 20), the line runs from (13, 28) to (23,
                    // 28).
                    gr.DrawLine(p, new Point(rect.Left + 3, rect.Top + rect.Height / 2), new Point(rect.Right - 3, rect.Top + rect.Height / 2));
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        ///     Set the drawMode property
        /// </summary>
        /// <remarks>
        ///     This method is used by the test project
        /// </remarks>
        internal void SetDrawMode(TreeViewDrawMode tMode)
        {
            // Only the draw mode changes; the layout rectangles from InitializePainting are left
            // as they are.
            this.DrawMode = tMode;
        }

        /// <summary>
        /// Returns true when the ancestor at depth currentlevel has a following sibling, which
        /// tells DrawPlusMinus to draw that ancestor's vertical line through this row.
        /// </summary>
        private static bool CheckParentsSibling(TreeNode treeNode, int currentlevel)
        {
            /// check the parent node at the same tree node level
            bool ret = false;
            TreeNode prnt = null;
            TreeNode node = treeNode;

            // Walks up Level minus currentlevel steps. For a node at Level 3 and currentlevel 1
            // that is two steps, reaching the grandparent at depth 1.
            for (int levelsUp = treeNode.Level - currentlevel, i = 0; i < levelsUp; i++)
            {
                // Guards the walk against reaching a null parent before the count runs out.
                if (node != null)
                {
                    // Each step replaces node with its parent.
                    prnt = node.Parent;
                    // node follows prnt so the next step climbs one more level.
                    node = prnt;
                }
            }

            // With zero steps, when currentlevel equals the node's own level, prnt stays null and
            // the result is false.
            if (prnt != null)
            {
                // Only an ancestor with a following sibling makes the line continue.
                if (prnt.NextNode != null)
                {
                    // A following sibling means the line for that column has to be drawn through
                    // this row.
                    ret = true;
                }
            }
            // false is also returned when the walk ended at a null parent.
            return ret;
        }

        /// <summary>
        ///     The bounds of the specified node's text string
        /// </summary>
        private Rectangle NodeBounds(TreeNode node)
        {
            // A null node yields an empty rectangle at the origin.
            Rectangle rect = new Rectangle(0, 0, 0, 0);

            if (node != null)
            {
                // Starts from the node's own bounds and widens them to fit the measured text plus
                // NODE_NODEBOUND_EXTENDING.
                rect = node.Bounds;
                // The width is measured with the same font that DrawNodeText uses to draw the
                // text.
                int stringwidth = this.GetStringLength(node) + PropertyConfiguratorConstants.NODE_NODEBOUND_EXTENDING; //include some margin

                // Moving right by half the extra width and then inflating by half on both sides
                // keeps the left edge and adds the full extra width. Bounds (40, 0, 30, 16) with
                // 50 extra become (40, 0, 80, 16).
                rect.Offset(stringwidth / 2, 0);
                // Inflate returns a new rectangle, which is why the result is assigned back to
                // rect.
                rect = System.Drawing.Rectangle.Inflate(rect, stringwidth / 2, 0);

                // minimal move from the plus/minus symbol
                rect.Offset(PropertyConfiguratorConstants.NAVIGATOR_BOUNDSOFFSET, 0);
            }
            // The rectangle has also been shifted by NAVIGATOR_BOUNDSOFFSET before it is returned.
            return rect;
        }

        /// <summary>
        ///     Calculates the width of the string in pixel
        /// </summary>
        /// <param name="node">
        ///     The node
        /// </param>
        /// <returns>
        ///     The width of the specified node
        /// </returns>
        private int GetStringLength(TreeNode node)
        {
            // Returns 0 for a null node, empty text, or any failure while creating the graphics or
            // measuring.
            int ret = 0;
            try
            {
                // A null node skips measuring and keeps the width at 0.
                if (node != null)
                {
                    // A fresh Graphics is created and disposed on every call, including each
                    // repaint of a node's text.
                    using (Graphics gr = this.CreateGraphics())
                    {
                        // Empty text is not measured and stays at width 0.
                        if (node.Text.Length > 0)
                        {
                            /// get node's font
                            Font font = null;
                            // The node's own font takes priority over the control's font.
                            if (node.NodeFont == null)
                            {
                                font = this.Font;
                            }
                            else
                            {
                                font = node.NodeFont;
                            }

                            // MeasureString returns a float width; the cast truncates, so 57.8
                            // becomes 57.
                            ret = (int)gr.MeasureString(node.Text, font).Width;
                        }
                    }
                }
            }
            catch (Exception)
            { }
            // The returned width is used both by NodeBounds and by DrawNodeText.
            return ret;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.TreeView"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns early, so the owned components are disposed only once.
            if (this.IsDisposed)
            {
                return;
            }

            // Managed parts are released only on an explicit dispose, not when called from a
            // finalizer.
            if (disposing == true)
            {
                // The shared tooltip is disposed with the tree.
                if (this.toolTip != null)
                {
                    // The tooltip is released only when it exists.
                    this.toolTip.Dispose();
                }

                // The strip exposed through MenuTreeNode is disposed here as well.
                if (this.menuTreeNodeContextMenu != null)
                {
                    // Released together with the tree.
                    this.menuTreeNodeContextMenu.Dispose();
                }

                // Node references are dropped so the tree keeps no link to nodes it no longer
                // shows.
                this.nodehotCheckBox = null;
                this.contextMenuNode = null;
            }
            // The base TreeView cleanup always runs last.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Represents the handler that is invoked when a context menu item has been clicked.
        /// </summary>
        public delegate void ContextMenuItemClickedHandler(Adapter.ITreeNodeItem nodeItem, int index);

        // Custom draw variables
        private Rectangle rectPlusMinus;
        /// <summary>
        /// The state image template at row top 0 in the state image column, set by
        /// InitializePainting.
        /// </summary>
        private Rectangle rectStateImage;
        /// <summary>
        /// The check box template, shared by DrawCheckBox and the hot tracking in OnMouseMove so
        /// that both draw at the same spot.
        /// </summary>
        private Rectangle rectCheckBox;
        /// <summary>
        /// The node image template, one state image width further right when check boxes or state
        /// images are shown.
        /// </summary>
        private Rectangle rectImage;

        /// <summary>
        /// X of the level-0 connector line; it depends on whether visual-style glyphs are used.
        /// </summary>
        private int intlineOffset;
        /// <summary>
        /// Left edge of the level-0 expand glyph, chosen together with intlineOffset.
        /// </summary>
        private int intglyphOffset;

        /// <summary>
        /// The node whose check box was last drawn hot, so OnMouseMove can restore it; it is null
        /// when no box is hot.
        /// </summary>
        private TreeNode nodehotCheckBox = null;

        /// <summary>
        /// Theme renderer for the opened glyph; it is non-null only when InitializePainting found
        /// the needed visual-style elements.
        /// </summary>
        private VisualStyleRenderer rendererTreeGlyphExpanded = null;
        /// <summary>
        /// Theme renderer for the closed glyph; it is kept or cleared together with the one for the
        /// opened glyph.
        /// </summary>
        private VisualStyleRenderer rendererTreeGlyphCollapsed = null;
    }
}
