namespace SAP_NET_App
{
    partial class DatabaseDownloadForm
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
            this.panelDatabaseDownload = new System.Windows.Forms.Panel();
            this.buttonReloadList = new System.Windows.Forms.Button();
            this.buttonCheckLastUpdate = new System.Windows.Forms.Button();
            this.textBoxServicePlant = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelLeaveEmpty = new System.Windows.Forms.Label();
            this.textBoxSalesOrder = new System.Windows.Forms.TextBox();
            this.labelOrder = new System.Windows.Forms.Label();
            this.textBoxPlant = new System.Windows.Forms.TextBox();
            this.labelPlant = new System.Windows.Forms.Label();
            this.listBoxConsole = new System.Windows.Forms.ListBox();
            this.buttonDownloadAll = new System.Windows.Forms.Button();
            this.checkedListBoxScope = new System.Windows.Forms.CheckedListBox();
            this.buttonDownloadFolder = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxClassname = new System.Windows.Forms.TextBox();
            this.checkBoxRFCTemplate = new System.Windows.Forms.CheckBox();
            this.textBoxDownloadItemFilename = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonCreateDownloadItem = new System.Windows.Forms.Button();
            this.textBoxDownloadItemDescription = new System.Windows.Forms.TextBox();
            this.panelDatabaseDownload.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDatabaseDownload
            // 
            this.panelDatabaseDownload.Controls.Add(this.buttonReloadList);
            this.panelDatabaseDownload.Controls.Add(this.buttonCheckLastUpdate);
            this.panelDatabaseDownload.Controls.Add(this.textBoxServicePlant);
            this.panelDatabaseDownload.Controls.Add(this.label1);
            this.panelDatabaseDownload.Controls.Add(this.groupBox1);
            this.panelDatabaseDownload.Controls.Add(this.listBoxConsole);
            this.panelDatabaseDownload.Controls.Add(this.buttonDownloadAll);
            this.panelDatabaseDownload.Controls.Add(this.checkedListBoxScope);
            this.panelDatabaseDownload.Controls.Add(this.buttonDownloadFolder);
            this.panelDatabaseDownload.Location = new System.Drawing.Point(6, 6);
            this.panelDatabaseDownload.Name = "panelDatabaseDownload";
            this.panelDatabaseDownload.Size = new System.Drawing.Size(838, 609);
            this.panelDatabaseDownload.TabIndex = 11;
            // 
            // buttonReloadList
            // 
            this.buttonReloadList.Location = new System.Drawing.Point(344, 280);
            this.buttonReloadList.Name = "buttonReloadList";
            this.buttonReloadList.Size = new System.Drawing.Size(90, 23);
            this.buttonReloadList.TabIndex = 17;
            this.buttonReloadList.Text = "Reload List";
            this.buttonReloadList.UseVisualStyleBackColor = true;
            this.buttonReloadList.Click += new System.EventHandler(this.buttonReloadList_Click);
            // 
            // buttonCheckLastUpdate
            // 
            this.buttonCheckLastUpdate.Location = new System.Drawing.Point(728, 3);
            this.buttonCheckLastUpdate.Name = "buttonCheckLastUpdate";
            this.buttonCheckLastUpdate.Size = new System.Drawing.Size(90, 23);
            this.buttonCheckLastUpdate.TabIndex = 16;
            this.buttonCheckLastUpdate.Text = "Last Update";
            this.buttonCheckLastUpdate.UseVisualStyleBackColor = true;
            this.buttonCheckLastUpdate.Click += new System.EventHandler(this.buttonCheckLastUpdate_Click);
            // 
            // textBoxServicePlant
            // 
            this.textBoxServicePlant.Location = new System.Drawing.Point(712, 122);
            this.textBoxServicePlant.Name = "textBoxServicePlant";
            this.textBoxServicePlant.Size = new System.Drawing.Size(54, 20);
            this.textBoxServicePlant.TabIndex = 15;
            this.textBoxServicePlant.Text = "545V";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(633, 125);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Service Plant:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelLeaveEmpty);
            this.groupBox1.Controls.Add(this.textBoxSalesOrder);
            this.groupBox1.Controls.Add(this.labelOrder);
            this.groupBox1.Controls.Add(this.textBoxPlant);
            this.groupBox1.Controls.Add(this.labelPlant);
            this.groupBox1.Location = new System.Drawing.Point(632, 217);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(200, 90);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Read Stock Req List (MD04)";
            // 
            // labelLeaveEmpty
            // 
            this.labelLeaveEmpty.AutoSize = true;
            this.labelLeaveEmpty.Location = new System.Drawing.Point(77, 68);
            this.labelLeaveEmpty.Name = "labelLeaveEmpty";
            this.labelLeaveEmpty.Size = new System.Drawing.Size(98, 13);
            this.labelLeaveEmpty.TabIndex = 13;
            this.labelLeaveEmpty.Text = "(leave empty for all)";
            // 
            // textBoxSalesOrder
            // 
            this.textBoxSalesOrder.Location = new System.Drawing.Point(80, 45);
            this.textBoxSalesOrder.Name = "textBoxSalesOrder";
            this.textBoxSalesOrder.Size = new System.Drawing.Size(89, 20);
            this.textBoxSalesOrder.TabIndex = 12;
            this.textBoxSalesOrder.Text = "0498000071";
            // 
            // labelOrder
            // 
            this.labelOrder.AutoSize = true;
            this.labelOrder.Location = new System.Drawing.Point(9, 48);
            this.labelOrder.Name = "labelOrder";
            this.labelOrder.Size = new System.Drawing.Size(65, 13);
            this.labelOrder.TabIndex = 11;
            this.labelOrder.Text = "Sales Order:";
            // 
            // textBoxPlant
            // 
            this.textBoxPlant.Location = new System.Drawing.Point(80, 19);
            this.textBoxPlant.Name = "textBoxPlant";
            this.textBoxPlant.Size = new System.Drawing.Size(54, 20);
            this.textBoxPlant.TabIndex = 8;
            this.textBoxPlant.Text = "545V";
            // 
            // labelPlant
            // 
            this.labelPlant.AutoSize = true;
            this.labelPlant.Location = new System.Drawing.Point(9, 22);
            this.labelPlant.Name = "labelPlant";
            this.labelPlant.Size = new System.Drawing.Size(34, 13);
            this.labelPlant.TabIndex = 10;
            this.labelPlant.Text = "Plant:";
            // 
            // listBoxConsole
            // 
            this.listBoxConsole.FormattingEnabled = true;
            this.listBoxConsole.Location = new System.Drawing.Point(344, 313);
            this.listBoxConsole.Name = "listBoxConsole";
            this.listBoxConsole.Size = new System.Drawing.Size(488, 290);
            this.listBoxConsole.TabIndex = 0;
            // 
            // buttonDownloadAll
            // 
            this.buttonDownloadAll.Location = new System.Drawing.Point(632, 3);
            this.buttonDownloadAll.Name = "buttonDownloadAll";
            this.buttonDownloadAll.Size = new System.Drawing.Size(90, 23);
            this.buttonDownloadAll.TabIndex = 3;
            this.buttonDownloadAll.Text = "Download";
            this.buttonDownloadAll.UseVisualStyleBackColor = true;
            this.buttonDownloadAll.Click += new System.EventHandler(this.buttonDownloadAll_Click);
            // 
            // checkedListBoxScope
            // 
            this.checkedListBoxScope.CheckOnClick = true;
            this.checkedListBoxScope.FormattingEnabled = true;
            this.checkedListBoxScope.Location = new System.Drawing.Point(344, 3);
            this.checkedListBoxScope.Name = "checkedListBoxScope";
            this.checkedListBoxScope.Size = new System.Drawing.Size(282, 274);
            this.checkedListBoxScope.TabIndex = 5;
            // 
            // buttonDownloadFolder
            // 
            this.buttonDownloadFolder.Location = new System.Drawing.Point(632, 32);
            this.buttonDownloadFolder.Name = "buttonDownloadFolder";
            this.buttonDownloadFolder.Size = new System.Drawing.Size(90, 23);
            this.buttonDownloadFolder.TabIndex = 6;
            this.buttonDownloadFolder.Text = "Open file folder";
            this.buttonDownloadFolder.UseVisualStyleBackColor = true;
            this.buttonDownloadFolder.Click += new System.EventHandler(this.buttonDownloadFolder_Click_1);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(858, 647);
            this.tabControl1.TabIndex = 12;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panelDatabaseDownload);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(850, 621);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Downloads";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.textBoxClassname);
            this.tabPage2.Controls.Add(this.checkBoxRFCTemplate);
            this.tabPage2.Controls.Add(this.textBoxDownloadItemFilename);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.buttonCreateDownloadItem);
            this.tabPage2.Controls.Add(this.textBoxDownloadItemDescription);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(850, 621);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Admin";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(313, 103);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(21, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = ".cs";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(135, 103);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Class Name:";
            // 
            // textBoxClassname
            // 
            this.textBoxClassname.Location = new System.Drawing.Point(207, 100);
            this.textBoxClassname.Name = "textBoxClassname";
            this.textBoxClassname.Size = new System.Drawing.Size(100, 20);
            this.textBoxClassname.TabIndex = 5;
            // 
            // checkBoxRFCTemplate
            // 
            this.checkBoxRFCTemplate.AutoSize = true;
            this.checkBoxRFCTemplate.Location = new System.Drawing.Point(111, 77);
            this.checkBoxRFCTemplate.Name = "checkBoxRFCTemplate";
            this.checkBoxRFCTemplate.Size = new System.Drawing.Size(184, 17);
            this.checkBoxRFCTemplate.TabIndex = 4;
            this.checkBoxRFCTemplate.Text = "Create RFC_READ_TABLE class";
            this.checkBoxRFCTemplate.UseVisualStyleBackColor = true;
            // 
            // textBoxDownloadItemFilename
            // 
            this.textBoxDownloadItemFilename.Location = new System.Drawing.Point(111, 42);
            this.textBoxDownloadItemFilename.Name = "textBoxDownloadItemFilename";
            this.textBoxDownloadItemFilename.Size = new System.Drawing.Size(196, 20);
            this.textBoxDownloadItemFilename.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "File name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Download object:";
            // 
            // buttonCreateDownloadItem
            // 
            this.buttonCreateDownloadItem.Location = new System.Drawing.Point(18, 135);
            this.buttonCreateDownloadItem.Name = "buttonCreateDownloadItem";
            this.buttonCreateDownloadItem.Size = new System.Drawing.Size(75, 23);
            this.buttonCreateDownloadItem.TabIndex = 2;
            this.buttonCreateDownloadItem.Text = "Create";
            this.buttonCreateDownloadItem.UseVisualStyleBackColor = true;
            this.buttonCreateDownloadItem.Click += new System.EventHandler(this.buttonCreateDownloadItem_Click);
            // 
            // textBoxDownloadItemDescription
            // 
            this.textBoxDownloadItemDescription.Location = new System.Drawing.Point(111, 11);
            this.textBoxDownloadItemDescription.Name = "textBoxDownloadItemDescription";
            this.textBoxDownloadItemDescription.Size = new System.Drawing.Size(196, 20);
            this.textBoxDownloadItemDescription.TabIndex = 0;
            // 
            // DatabaseDownloadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(882, 671);
            this.Controls.Add(this.tabControl1);
            this.Name = "DatabaseDownloadForm";
            this.Text = "Database Downloads";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DatabaseDownloads_FormClosed);
            this.Load += new System.EventHandler(this.DatabaseDownloads_Load);
            this.panelDatabaseDownload.ResumeLayout(false);
            this.panelDatabaseDownload.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
