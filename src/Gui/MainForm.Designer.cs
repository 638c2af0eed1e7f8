namespace torneTec.Veos.Components.VeosPlayer.Gui
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelSimulationTime2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainerHorizontal = new System.Windows.Forms.SplitContainer();
            this.splitContainerVertical = new System.Windows.Forms.SplitContainer();
            this.splitContainerVerticalLeft = new System.Windows.Forms.SplitContainer();
            this.projectTreeView_OutgoingPorts = new System.Windows.Forms.TreeView();
            this.textBoxOutPortsFilter = new System.Windows.Forms.TextBox();
            this.labeltextBoxOutPortsFilter = new System.Windows.Forms.Label();
            this.projectTreeView_IncomingPorts = new System.Windows.Forms.TreeView();
            this.textBoxInPortsFilter = new System.Windows.Forms.TextBox();
            this.labeltextBoxInPortsFilter = new System.Windows.Forms.Label();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelSimulationTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerHorizontal)).BeginInit();
            this.splitContainerHorizontal.Panel1.SuspendLayout();
            this.splitContainerHorizontal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVertical)).BeginInit();
            this.splitContainerVertical.Panel1.SuspendLayout();
            this.splitContainerVertical.Panel2.SuspendLayout();
            this.splitContainerVertical.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVerticalLeft)).BeginInit();
            this.splitContainerVerticalLeft.Panel1.SuspendLayout();
            this.splitContainerVerticalLeft.Panel2.SuspendLayout();
            this.splitContainerVerticalLeft.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.toolStripContainer.ContentPanel.Controls.Add(this.splitContainerHorizontal);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1047, 588);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // toolStripContainer.LeftToolStripPanel
            // 
            this.toolStripContainer.LeftToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            // 
            // toolStripContainer.RightToolStripPanel
            // 
            this.toolStripContainer.RightToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripContainer.RightToolStripPanel.Padding = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.toolStripContainer.Size = new System.Drawing.Size(1047, 635);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelState,
            this.toolStripStatusLabelSimulationTime2,
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1047, 22);
            this.statusStrip1.TabIndex = 0;
            // 
            // toolStripStatusLabelState
            // 
            this.toolStripStatusLabelState.Name = "toolStripStatusLabelState";
            this.toolStripStatusLabelState.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabelSimulationTime2
            // 
            this.toolStripStatusLabelSimulationTime2.Name = "toolStripStatusLabelSimulationTime2";
            this.toolStripStatusLabelSimulationTime2.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel2.Text = "toolStripStatusLabel2";
            // 
            // splitContainerHorizontal
            // 
            this.splitContainerHorizontal.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerHorizontal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerHorizontal.Location = new System.Drawing.Point(0, 0);
            this.splitContainerHorizontal.Name = "splitContainerHorizontal";
            this.splitContainerHorizontal.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerHorizontal.Panel1
            // 
            this.splitContainerHorizontal.Panel1.Controls.Add(this.splitContainerVertical);
            // 
            // splitContainerHorizontal.Panel2
            // 
            this.splitContainerHorizontal.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerHorizontal.Size = new System.Drawing.Size(1047, 588);
            this.splitContainerHorizontal.SplitterDistance = 349;
            this.splitContainerHorizontal.TabIndex = 1;
            // 
            // splitContainerVertical
            // 
            this.splitContainerVertical.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerVertical.Location = new System.Drawing.Point(0, 0);
            this.splitContainerVertical.Name = "splitContainerVertical";
            // 
            // splitContainerVertical.Panel1
            // 
            this.splitContainerVertical.Panel1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.splitContainerVertical.Panel1.Controls.Add(this.splitContainerVerticalLeft);
            // 
            // splitContainerVertical.Panel2
            // 
            this.splitContainerVertical.Panel2.Controls.Add(this.propertyGrid);
            this.splitContainerVertical.Size = new System.Drawing.Size(1047, 349);
            this.splitContainerVertical.SplitterDistance = 529;
            this.splitContainerVertical.TabIndex = 0;
            // 
            // splitContainerVerticalLeft
            // 
            this.splitContainerVerticalLeft.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerVerticalLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerVerticalLeft.Location = new System.Drawing.Point(0, 0);
            this.splitContainerVerticalLeft.Name = "splitContainerVerticalLeft";
            // 
            // splitContainerVerticalLeft.Panel1
            // 
            this.splitContainerVerticalLeft.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerVerticalLeft.Panel1.Controls.Add(this.projectTreeView_OutgoingPorts);
            this.splitContainerVerticalLeft.Panel1.Controls.Add(this.textBoxOutPortsFilter);
            this.splitContainerVerticalLeft.Panel1.Controls.Add(this.labeltextBoxOutPortsFilter);
            // 
            // splitContainerVerticalLeft.Panel2
            // 
            this.splitContainerVerticalLeft.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainerVerticalLeft.Panel2.Controls.Add(this.projectTreeView_IncomingPorts);
            this.splitContainerVerticalLeft.Panel2.Controls.Add(this.textBoxInPortsFilter);
            this.splitContainerVerticalLeft.Panel2.Controls.Add(this.labeltextBoxInPortsFilter);
            this.splitContainerVerticalLeft.Size = new System.Drawing.Size(529, 349);
            this.splitContainerVerticalLeft.SplitterDistance = 262;
            this.splitContainerVerticalLeft.TabIndex = 11;
            // 
            // projectTreeView_OutgoingPorts
            // 
            this.projectTreeView_OutgoingPorts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.projectTreeView_OutgoingPorts.BackColor = System.Drawing.SystemColors.Window;
            this.projectTreeView_OutgoingPorts.Location = new System.Drawing.Point(3, 26);
            this.projectTreeView_OutgoingPorts.Name = "projectTreeView_OutgoingPorts";
            this.projectTreeView_OutgoingPorts.Size = new System.Drawing.Size(259, 323);
            this.projectTreeView_OutgoingPorts.TabIndex = 1;
            this.projectTreeView_OutgoingPorts.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.projectTreeView_OutgoingPorts_AfterSelect);
            // 
            // textBoxOutPortsFilter
            // 
            this.textBoxOutPortsFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOutPortsFilter.Location = new System.Drawing.Point(89, 3);
            this.textBoxOutPortsFilter.Name = "textBoxOutPortsFilter";
            this.textBoxOutPortsFilter.Size = new System.Drawing.Size(173, 20);
            this.textBoxOutPortsFilter.TabIndex = 6;
            this.textBoxOutPortsFilter.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            // 
            // labeltextBoxOutPortsFilter
            // 
            this.labeltextBoxOutPortsFilter.AutoSize = true;
            this.labeltextBoxOutPortsFilter.Location = new System.Drawing.Point(3, 6);
            this.labeltextBoxOutPortsFilter.Name = "labeltextBoxOutPortsFilter";
            this.labeltextBoxOutPortsFilter.Size = new System.Drawing.Size(55, 13);
            this.labeltextBoxOutPortsFilter.TabIndex = 4;
            this.labeltextBoxOutPortsFilter.Text = "Filter ports";
            // 
            // projectTreeView_IncomingPorts
            // 
            this.projectTreeView_IncomingPorts.AllowDrop = true;
            this.projectTreeView_IncomingPorts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.projectTreeView_IncomingPorts.BackColor = System.Drawing.SystemColors.Window;
            this.projectTreeView_IncomingPorts.Location = new System.Drawing.Point(0, 26);
            this.projectTreeView_IncomingPorts.Name = "projectTreeView_IncomingPorts";
            this.projectTreeView_IncomingPorts.Size = new System.Drawing.Size(262, 323);
            this.projectTreeView_IncomingPorts.TabIndex = 2;
            this.projectTreeView_IncomingPorts.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.projectTreeView_IncomingPorts_AfterSelect);
            // 
            // textBoxInPortsFilter
            // 
            this.textBoxInPortsFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxInPortsFilter.Location = new System.Drawing.Point(86, 3);
            this.textBoxInPortsFilter.Name = "textBoxInPortsFilter";
            this.textBoxInPortsFilter.Size = new System.Drawing.Size(176, 20);
            this.textBoxInPortsFilter.TabIndex = 6;
            this.textBoxInPortsFilter.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            // 
            // labeltextBoxInPortsFilter
            // 
            this.labeltextBoxInPortsFilter.AutoSize = true;
            this.labeltextBoxInPortsFilter.Location = new System.Drawing.Point(3, 6);
            this.labeltextBoxInPortsFilter.Name = "labeltextBoxInPortsFilter";
            this.labeltextBoxInPortsFilter.Size = new System.Drawing.Size(55, 13);
            this.labeltextBoxInPortsFilter.TabIndex = 4;
            this.labeltextBoxInPortsFilter.Text = "Filter ports";
            // 
            // propertyGrid
            // 
            this.propertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(514, 349);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // toolStripStatusLabelSimulationTime
            // 
            this.toolStripStatusLabelSimulationTime.Name = "toolStripStatusLabelSimulationTime";
            this.toolStripStatusLabelSimulationTime.Size = new System.Drawing.Size(0, 17);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDelete});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(159, 26);
            this.contextMenuStrip1.Click += new System.EventHandler(this.contextMenuStrip1_Click);
            // 
            // toolStripMenuItemDelete
            // 
            this.toolStripMenuItemDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemDelete.Image")));
            this.toolStripMenuItemDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripMenuItemDelete.Name = "toolStripMenuItemDelete";
            this.toolStripMenuItemDelete.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Delete)));
            this.toolStripMenuItemDelete.Size = new System.Drawing.Size(158, 22);
            this.toolStripMenuItemDelete.Text = "Delete";
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(167, 22);
            this.removeToolStripMenuItem.Text = "Remove Ctrl+Del ";
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1047, 635);
            this.Controls.Add(this.toolStripContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "MainForm";
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainerHorizontal.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerHorizontal)).EndInit();
            this.splitContainerHorizontal.ResumeLayout(false);
            this.splitContainerVertical.Panel1.ResumeLayout(false);
            this.splitContainerVertical.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVertical)).EndInit();
            this.splitContainerVertical.ResumeLayout(false);
            this.splitContainerVerticalLeft.Panel1.ResumeLayout(false);
            this.splitContainerVerticalLeft.Panel1.PerformLayout();
            this.splitContainerVerticalLeft.Panel2.ResumeLayout(false);
            this.splitContainerVerticalLeft.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVerticalLeft)).EndInit();
            this.splitContainerVerticalLeft.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.SplitContainer splitContainerHorizontal;
        private System.Windows.Forms.SplitContainer splitContainerVertical;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelSimulationTime;
        public System.Windows.Forms.TextBox textBoxInPortsFilter;
        private System.Windows.Forms.Label labeltextBoxInPortsFilter;
        public System.Windows.Forms.TreeView projectTreeView_IncomingPorts;
        public System.Windows.Forms.TextBox textBoxOutPortsFilter;
        private System.Windows.Forms.Label labeltextBoxOutPortsFilter;
        public System.Windows.Forms.TreeView projectTreeView_OutgoingPorts;
        private System.Windows.Forms.SplitContainer splitContainerVerticalLeft;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;
        public System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelSimulationTime2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelState;
        public System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
    }
}
