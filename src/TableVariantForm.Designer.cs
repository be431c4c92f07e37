namespace SAP_NET_App
{
    partial class TableVariantForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonRefreshData = new System.Windows.Forms.Button();
            this.comboBoxSalesOrder = new System.Windows.Forms.ComboBox();
            this.labelSalesOrder = new System.Windows.Forms.Label();
            this.labelWorkpackage = new System.Windows.Forms.Label();
            this.comboBoxWP = new System.Windows.Forms.ComboBox();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.linkLabelResetFilter = new System.Windows.Forms.LinkLabel();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonBackup = new System.Windows.Forms.Button();
            this.buttonAddEmptyRows = new System.Windows.Forms.Button();
            this.statusStripTableVariantForm = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControlTableVariants = new System.Windows.Forms.TabControl();
            this.tabPageCU60 = new System.Windows.Forms.TabPage();
            this.tabPageCU01 = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxMainDepResultsQty = new System.Windows.Forms.TextBox();
            this.textBoxMainDepResults = new System.Windows.Forms.TextBox();
            this.buttonFinalCheck = new System.Windows.Forms.Button();
            this.buttonCreateQty = new System.Windows.Forms.Button();
            this.buttonCreateSel = new System.Windows.Forms.Button();
            this.comboBoxWorkPackageDep = new System.Windows.Forms.ComboBox();
            this.textBoxECO_Number = new System.Windows.Forms.TextBox();
            this.labelWP = new System.Windows.Forms.Label();
            this.labelECO_Number = new System.Windows.Forms.Label();
            this.textBoxPO_MaterialList = new System.Windows.Forms.TextBox();
            this.labelPO_Materials = new System.Windows.Forms.Label();
            this.labelStatusSel = new System.Windows.Forms.Label();
            this.labelStatusQty = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.statusStripTableVariantForm.SuspendLayout();
            this.tabControlTableVariants.SuspendLayout();
            this.tabPageCU60.SuspendLayout();
            this.tabPageCU01.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonRefreshData
            // 
            this.buttonRefreshData.Location = new System.Drawing.Point(775, 7);
            this.buttonRefreshData.Name = "buttonRefreshData";
            this.buttonRefreshData.Size = new System.Drawing.Size(110, 23);
            this.buttonRefreshData.TabIndex = 0;
            this.buttonRefreshData.Text = "Refresh from SAP";
            this.buttonRefreshData.UseVisualStyleBackColor = true;
            this.buttonRefreshData.Click += new System.EventHandler(this.buttonLoadData_Click);
            // 
            // comboBoxSalesOrder
            // 
            this.comboBoxSalesOrder.FormattingEnabled = true;
            this.comboBoxSalesOrder.Location = new System.Drawing.Point(11, 25);
            this.comboBoxSalesOrder.Name = "comboBoxSalesOrder";
            this.comboBoxSalesOrder.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSalesOrder.Sorted = true;
            this.comboBoxSalesOrder.TabIndex = 1;
            this.comboBoxSalesOrder.SelectedIndexChanged += new System.EventHandler(this.comboBoxSalesOrder_SelectedIndexChanged);
            // 
            // labelSalesOrder
            // 
            this.labelSalesOrder.AutoSize = true;
            this.labelSalesOrder.Location = new System.Drawing.Point(8, 9);
            this.labelSalesOrder.Name = "labelSalesOrder";
            this.labelSalesOrder.Size = new System.Drawing.Size(62, 13);
            this.labelSalesOrder.TabIndex = 2;
            this.labelSalesOrder.Text = "Sales Order";
            // 
            // labelWorkpackage
            // 
            this.labelWorkpackage.AutoSize = true;
            this.labelWorkpackage.Location = new System.Drawing.Point(138, 9);
            this.labelWorkpackage.Name = "labelWorkpackage";
            this.labelWorkpackage.Size = new System.Drawing.Size(79, 13);
            this.labelWorkpackage.TabIndex = 3;
            this.labelWorkpackage.Text = "Work Package";
            // 
            // comboBoxWP
            // 
            this.comboBoxWP.FormattingEnabled = true;
            this.comboBoxWP.Location = new System.Drawing.Point(138, 25);
            this.comboBoxWP.Name = "comboBoxWP";
            this.comboBoxWP.Size = new System.Drawing.Size(121, 21);
            this.comboBoxWP.Sorted = true;
            this.comboBoxWP.TabIndex = 4;
            this.comboBoxWP.SelectedIndexChanged += new System.EventHandler(this.comboBoxWP_SelectedIndexChanged);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(6, 7);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(763, 438);
            this.dataGridView1.TabIndex = 5;
            // 
            // linkLabelResetFilter
            // 
            this.linkLabelResetFilter.AutoSize = true;
            this.linkLabelResetFilter.Location = new System.Drawing.Point(265, 28);
            this.linkLabelResetFilter.Name = "linkLabelResetFilter";
            this.linkLabelResetFilter.Size = new System.Drawing.Size(52, 13);
            this.linkLabelResetFilter.TabIndex = 6;
            this.linkLabelResetFilter.TabStop = true;
            this.linkLabelResetFilter.Text = "reset filter";
            this.linkLabelResetFilter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelResetFilter_LinkClicked);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(775, 36);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(110, 23);
            this.buttonDelete.TabIndex = 7;
            this.buttonDelete.Text = "Delete Rows (SAP)";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonBackup
            // 
            this.buttonBackup.Location = new System.Drawing.Point(775, 65);
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.Size = new System.Drawing.Size(110, 23);
            this.buttonBackup.TabIndex = 8;
            this.buttonBackup.Text = "Export to Excel";
            this.buttonBackup.UseVisualStyleBackColor = true;
            this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_Click);
            // 
            // buttonAddEmptyRows
            // 
            this.buttonAddEmptyRows.Location = new System.Drawing.Point(775, 94);
            this.buttonAddEmptyRows.Name = "buttonAddEmptyRows";
            this.buttonAddEmptyRows.Size = new System.Drawing.Size(110, 23);
            this.buttonAddEmptyRows.TabIndex = 9;
            this.buttonAddEmptyRows.Text = "Add Rows";
            this.buttonAddEmptyRows.UseVisualStyleBackColor = true;
            this.buttonAddEmptyRows.Click += new System.EventHandler(this.buttonAddEmptyRows_Click);
            // 
            // statusStripTableVariantForm
            // 
            this.statusStripTableVariantForm.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStripTableVariantForm.Location = new System.Drawing.Point(0, 532);
            this.statusStripTableVariantForm.Name = "statusStripTableVariantForm";
            this.statusStripTableVariantForm.Size = new System.Drawing.Size(921, 22);
            this.statusStripTableVariantForm.TabIndex = 10;
            this.statusStripTableVariantForm.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(39, 17);
            this.toolStripStatusLabel1.Text = "Status";
            // 
            // tabControlTableVariants
            // 
            this.tabControlTableVariants.Controls.Add(this.tabPageCU60);
            this.tabControlTableVariants.Controls.Add(this.tabPageCU01);
            this.tabControlTableVariants.Location = new System.Drawing.Point(12, 52);
            this.tabControlTableVariants.Name = "tabControlTableVariants";
            this.tabControlTableVariants.SelectedIndex = 0;
            this.tabControlTableVariants.Size = new System.Drawing.Size(899, 477);
            this.tabControlTableVariants.TabIndex = 11;
            // 
            // tabPageCU60
            // 
            this.tabPageCU60.Controls.Add(this.dataGridView1);
            this.tabPageCU60.Controls.Add(this.buttonRefreshData);
            this.tabPageCU60.Controls.Add(this.buttonAddEmptyRows);
            this.tabPageCU60.Controls.Add(this.buttonDelete);
            this.tabPageCU60.Controls.Add(this.buttonBackup);
            this.tabPageCU60.Location = new System.Drawing.Point(4, 22);
            this.tabPageCU60.Name = "tabPageCU60";
            this.tabPageCU60.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCU60.Size = new System.Drawing.Size(891, 451);
            this.tabPageCU60.TabIndex = 0;
            this.tabPageCU60.Text = "Table Maintenance";
            this.tabPageCU60.UseVisualStyleBackColor = true;
            // 
            // tabPageCU01
            // 
            this.tabPageCU01.Controls.Add(this.labelStatusQty);
            this.tabPageCU01.Controls.Add(this.labelStatusSel);
            this.tabPageCU01.Controls.Add(this.label2);
            this.tabPageCU01.Controls.Add(this.label1);
            this.tabPageCU01.Controls.Add(this.textBoxMainDepResultsQty);
            this.tabPageCU01.Controls.Add(this.textBoxMainDepResults);
            this.tabPageCU01.Controls.Add(this.buttonFinalCheck);
            this.tabPageCU01.Controls.Add(this.buttonCreateQty);
            this.tabPageCU01.Controls.Add(this.buttonCreateSel);
            this.tabPageCU01.Controls.Add(this.comboBoxWorkPackageDep);
            this.tabPageCU01.Controls.Add(this.textBoxECO_Number);
            this.tabPageCU01.Controls.Add(this.labelWP);
            this.tabPageCU01.Controls.Add(this.labelECO_Number);
            this.tabPageCU01.Controls.Add(this.textBoxPO_MaterialList);
            this.tabPageCU01.Controls.Add(this.labelPO_Materials);
            this.tabPageCU01.Location = new System.Drawing.Point(4, 22);
            this.tabPageCU01.Name = "tabPageCU01";
            this.tabPageCU01.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCU01.Size = new System.Drawing.Size(891, 451);
            this.tabPageCU01.TabIndex = 1;
            this.tabPageCU01.Text = "Dependencies";
            this.tabPageCU01.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(421, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 13);
            this.label2.TabIndex = 22;
            this.label2.Text = "Result (Qty. Procedure)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(170, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Result (Selection)";
            // 
            // textBoxMainDepResultsQty
            // 
            this.textBoxMainDepResultsQty.Location = new System.Drawing.Point(421, 23);
            this.textBoxMainDepResultsQty.Multiline = true;
            this.textBoxMainDepResultsQty.Name = "textBoxMainDepResultsQty";
            this.textBoxMainDepResultsQty.Size = new System.Drawing.Size(242, 380);
            this.textBoxMainDepResultsQty.TabIndex = 20;
            // 
            // textBoxMainDepResults
            // 
            this.textBoxMainDepResults.Location = new System.Drawing.Point(173, 23);
            this.textBoxMainDepResults.Multiline = true;
            this.textBoxMainDepResults.Name = "textBoxMainDepResults";
            this.textBoxMainDepResults.Size = new System.Drawing.Size(242, 380);
            this.textBoxMainDepResults.TabIndex = 19;
            // 
            // buttonFinalCheck
            // 
            this.buttonFinalCheck.Location = new System.Drawing.Point(669, 132);
            this.buttonFinalCheck.Name = "buttonFinalCheck";
            this.buttonFinalCheck.Size = new System.Drawing.Size(123, 23);
            this.buttonFinalCheck.TabIndex = 18;
            this.buttonFinalCheck.Text = "Final check (reload)";
            this.buttonFinalCheck.UseVisualStyleBackColor = true;
            this.buttonFinalCheck.Click += new System.EventHandler(this.buttonFinalCheck_Click);
            // 
            // buttonCreateQty
            // 
            this.buttonCreateQty.Location = new System.Drawing.Point(669, 103);
            this.buttonCreateQty.Name = "buttonCreateQty";
            this.buttonCreateQty.Size = new System.Drawing.Size(123, 23);
            this.buttonCreateQty.TabIndex = 17;
            this.buttonCreateQty.Text = "Create Qty. Proc.";
            this.buttonCreateQty.UseVisualStyleBackColor = true;
            this.buttonCreateQty.Click += new System.EventHandler(this.buttonCreateQty_Click);
            // 
            // buttonCreateSel
            // 
            this.buttonCreateSel.Location = new System.Drawing.Point(669, 74);
            this.buttonCreateSel.Name = "buttonCreateSel";
            this.buttonCreateSel.Size = new System.Drawing.Size(123, 23);
            this.buttonCreateSel.TabIndex = 16;
            this.buttonCreateSel.Text = "Create Sel. Proc.";
            this.buttonCreateSel.UseVisualStyleBackColor = true;
            this.buttonCreateSel.Click += new System.EventHandler(this.buttonCreateSel_Click);
            // 
            // comboBoxWorkPackageDep
            // 
            this.comboBoxWorkPackageDep.FormattingEnabled = true;
            this.comboBoxWorkPackageDep.Items.AddRange(new object[] {
            "VC_ELE-I-WPEP",
            "VC_CYC-I-WP08"});
            this.comboBoxWorkPackageDep.Location = new System.Drawing.Point(754, 47);
            this.comboBoxWorkPackageDep.Name = "comboBoxWorkPackageDep";
            this.comboBoxWorkPackageDep.Size = new System.Drawing.Size(121, 21);
            this.comboBoxWorkPackageDep.TabIndex = 15;
            // 
            // textBoxECO_Number
            // 
            this.textBoxECO_Number.Location = new System.Drawing.Point(754, 21);
            this.textBoxECO_Number.Name = "textBoxECO_Number";
            this.textBoxECO_Number.Size = new System.Drawing.Size(100, 20);
            this.textBoxECO_Number.TabIndex = 14;
            this.textBoxECO_Number.Text = "PT-ECO-0855";
            // 
            // labelWP
            // 
            this.labelWP.AutoSize = true;
            this.labelWP.Location = new System.Drawing.Point(666, 50);
            this.labelWP.Name = "labelWP";
            this.labelWP.Size = new System.Drawing.Size(82, 13);
            this.labelWP.TabIndex = 13;
            this.labelWP.Text = "Work Package:";
            // 
            // labelECO_Number
            // 
            this.labelECO_Number.AutoSize = true;
            this.labelECO_Number.Location = new System.Drawing.Point(666, 24);
            this.labelECO_Number.Name = "labelECO_Number";
            this.labelECO_Number.Size = new System.Drawing.Size(72, 13);
            this.labelECO_Number.TabIndex = 12;
            this.labelECO_Number.Text = "ECO Number:";
            // 
            // textBoxPO_MaterialList
            // 
            this.textBoxPO_MaterialList.Location = new System.Drawing.Point(6, 23);
            this.textBoxPO_MaterialList.Multiline = true;
            this.textBoxPO_MaterialList.Name = "textBoxPO_MaterialList";
            this.textBoxPO_MaterialList.Size = new System.Drawing.Size(161, 380);
            this.textBoxPO_MaterialList.TabIndex = 10;
            // 
            // labelPO_Materials
            // 
            this.labelPO_Materials.AutoSize = true;
            this.labelPO_Materials.Location = new System.Drawing.Point(6, 7);
            this.labelPO_Materials.Name = "labelPO_Materials";
            this.labelPO_Materials.Size = new System.Drawing.Size(52, 13);
            this.labelPO_Materials.TabIndex = 11;
            this.labelPO_Materials.Text = "Materials:";
            // 
            // labelStatusSel
            // 
            this.labelStatusSel.AutoSize = true;
            this.labelStatusSel.Location = new System.Drawing.Point(798, 79);
            this.labelStatusSel.Name = "labelStatusSel";
            this.labelStatusSel.Size = new System.Drawing.Size(74, 13);
            this.labelStatusSel.TabIndex = 23;
            this.labelStatusSel.Text = "labelStatusSel";
            // 
            // labelStatusQty
            // 
            this.labelStatusQty.AutoSize = true;
            this.labelStatusQty.Location = new System.Drawing.Point(798, 108);
            this.labelStatusQty.Name = "labelStatusQty";
            this.labelStatusQty.Size = new System.Drawing.Size(75, 13);
            this.labelStatusQty.TabIndex = 24;
            this.labelStatusQty.Text = "labelStatusQty";
            // 
            // TableVariantForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(921, 554);
            this.Controls.Add(this.tabControlTableVariants);
            this.Controls.Add(this.statusStripTableVariantForm);
            this.Controls.Add(this.linkLabelResetFilter);
            this.Controls.Add(this.comboBoxWP);
            this.Controls.Add(this.labelWorkpackage);
            this.Controls.Add(this.labelSalesOrder);
            this.Controls.Add(this.comboBoxSalesOrder);
            this.Name = "TableVariantForm";
            this.Text = "TableVariants";
            this.Resize += new System.EventHandler(this.TableVariantForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.statusStripTableVariantForm.ResumeLayout(false);
            this.statusStripTableVariantForm.PerformLayout();
            this.tabControlTableVariants.ResumeLayout(false);
            this.tabPageCU60.ResumeLayout(false);
            this.tabPageCU01.ResumeLayout(false);
            this.tabPageCU01.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button buttonRefreshData;
        private System.Windows.Forms.ComboBox comboBoxSalesOrder;
        private System.Windows.Forms.Label labelSalesOrder;
        private System.Windows.Forms.Label labelWorkpackage;
        private System.Windows.Forms.ComboBox comboBoxWP;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.LinkLabel linkLabelResetFilter;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonBackup;
        private System.Windows.Forms.Button buttonAddEmptyRows;
        private System.Windows.Forms.StatusStrip statusStripTableVariantForm;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.TabControl tabControlTableVariants;
        private System.Windows.Forms.TabPage tabPageCU60;
        private System.Windows.Forms.TabPage tabPageCU01;
        private System.Windows.Forms.Button buttonCreateQty;
        private System.Windows.Forms.Button buttonCreateSel;
        private System.Windows.Forms.ComboBox comboBoxWorkPackageDep;
        private System.Windows.Forms.TextBox textBoxECO_Number;
        private System.Windows.Forms.Label labelWP;
        private System.Windows.Forms.Label labelECO_Number;
        private System.Windows.Forms.TextBox textBoxPO_MaterialList;
        private System.Windows.Forms.Label labelPO_Materials;
        private System.Windows.Forms.Button buttonFinalCheck;
        private System.Windows.Forms.TextBox textBoxMainDepResults;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxMainDepResultsQty;
        private System.Windows.Forms.Label labelStatusQty;
        private System.Windows.Forms.Label labelStatusSel;
    }
}
