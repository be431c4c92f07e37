/*
 * Shows a table read from SAP under the name "ORDER_BOM_QTY" in a grid, where the user can filter
 * it, push single rows back, delete rows and export it to Excel. A second tab sends a material
 * list, an ECO number and a work package to MaintainDependencies to create or check dependencies.
 * The full table lives in dtc. The grid is bound either to dtc or to the DataView dv that the two
 * filter combo boxes build over it. Delete acts on whatever dv currently holds, so the filter
 * state decides which rows are sent to SAP. A reload from SAP replaces dtc and resets dv to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SAP_NET_App.TableVariants;

namespace SAP_NET_App
{
    public partial class TableVariantForm : Form
    {
        /// <summary>
        /// Full table as last read from SAP; every view, combo list and export is derived from it.
        /// </summary>
        DataTable dtc = new DataTable("TableVariant");
        /// <summary>
        /// Current filtered view over dtc, or null when no filter has been built since the last
        /// load; buttonDelete_Click treats null as "all rows".
        /// </summary>
        DataView dv = null;
        public TableVariantForm()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because InitForm configures the grid and combo
            // boxes created there.
            InitForm();
        }

        public void InitForm()
        {
            dtc.Columns.Add("ID", typeof(string));
            dtc.Columns.Add("Order", typeof(string));
            dtc.Columns.Add("Work Package", typeof(string));
            dtc.Columns.Add("Material", typeof(string));
            dtc.Columns.Add("Quantity", typeof(string));

            SAPTableVariantConnection connector = new SAPTableVariantConnection();
            // The table returned here replaces the one built above, so the grid columns come from
            // the SAP result.
            dtc = connector.ReadTableVariant("ORDER_BOM_QTY");
            dataGridView1.DataSource = dtc;
            

            // Extra unbound button column placed at position 5, after the five data columns;
            // dataGridView1_CellClick finds it by the name "update_column".
            var buttonColumn = new DataGridViewButtonColumn();
            buttonColumn.Name = "update_column";
            buttonColumn.HeaderText = "Update";
            buttonColumn.Text = "Update";
            buttonColumn.UseColumnTextForButtonValue = true;

            var index = 5;
            if (this.dataGridView1.Columns["Update"] == null)
            {
                this.dataGridView1.Columns.Insert(index, buttonColumn);
            };
            this.dataGridView1.CellClick += new DataGridViewCellEventHandler(dataGridView1_CellClick);
            // Widths and the read-only grey ID column are set by position, so they assume the five
            // data columns come first in SAP's order.
            dataGridView1.Columns[0].Width = 50;
            dataGridView1.Columns[1].Width = 100;
            dataGridView1.Columns[2].Width = 100;
            dataGridView1.Columns[3].Width = 100;
            dataGridView1.Columns[4].Width = 75;
            dataGridView1.Columns[5].Width = 50;
            dataGridView1.Columns[0].ReadOnly = true;
            dataGridView1.Columns[0].DefaultCellStyle.BackColor = Color.LightGray;
            refreshTable();
            populateSalesOrderComboBox();
            populateWPComboBox();
        }
        private void buttonLoadData_Click(object sender, EventArgs e)
        {
            SAPTableVariantConnection connector = new SAPTableVariantConnection();
            dtc = connector.ReadTableVariant("ORDER_BOM_QTY");
            // Clearing dv makes a later delete act on the whole reloaded table. The combo boxes
            // are emptied before repopulating so values are not listed twice.
            dv = null;
            dataGridView1.DataSource = dtc;
            comboBoxSalesOrder.Items.Clear();
            comboBoxWP.Items.Clear();
            refreshTable();
            populateSalesOrderComboBox();
            populateWPComboBox();
        }

        private void buttonBackup_Click(object sender, EventArgs e)
        {
            Json json = new Json(System.Configuration.ConfigurationManager.AppSettings["NAME"]);
            // Serializes the whole of dtc, not only the filtered rows, and uses the same name that
            // the Excel export then reads.
            json.serialize(dtc, "ORDER_BOM_QTY");
            JsonToExcel excel = new JsonToExcel();
            excel.createExcel("ORDER_BOM_QTY");
        }
        public void refreshTable()
        {
            dataGridView1.Refresh();
            // Shows total rows in dtc over rows in the grid, e.g. 120 rows loaded with a filter
            // showing 15 gives "Rows: 120/15".
            toolStripStatusLabel1.Text = "Rows: " + dtc.Rows.Count.ToString() + "/" + dataGridView1.Rows.Count.ToString();
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex >= 0 skips clicks on the column header, which arrive with row index -1.
            if (e.ColumnIndex == this.dataGridView1.Columns["update_column"].Index && e.RowIndex >= 0)
            {
                // Reads from the bound DataRow rather than the grid cells, so the right row is
                // sent even while a filtered DataView is bound.
                DataRow row = ((DataRowView)(dataGridView1.Rows[e.RowIndex].DataBoundItem)).Row;
                OrderBOMQty item = new OrderBOMQty();
                item.ID = row[0].ToString();
                item.SalesOrder = row[1].ToString();
                item.WP = row[2].ToString();
                item.Material = row[3].ToString();
                item.Quantity = row[4].ToString();
                SAPTableVariantConnection updater = new SAPTableVariantConnection();
                updater.updateSingleItem(item);
            }
        }

        private void populateSalesOrderComboBox()
        {
            List<string> allOrders = new List<string>();
            allOrders.Clear();
            foreach (DataRow row in dtc.Rows)
            {
                allOrders.Add(row[1].ToString());
            }
            // Distinct removes repeated orders; the combo box is Sorted, so entries appear
            // alphabetically regardless of table order.
            List<string> allUniOrders = allOrders.Distinct().ToList();
            foreach (string pItem in allUniOrders)
            {
                comboBoxSalesOrder.Items.Add(pItem);
            }
        }

        private void populateWPComboBox()
        {
            List<string> allWP = new List<string>();
            allWP.Clear();
            foreach (DataRow row in dtc.Rows)
            {
                allWP.Add(row[2].ToString());
            }
            // Same as for sales orders, but using the work package column at position 2.
            List<string> allUniWP = allWP.Distinct().ToList();
            foreach (string pItem in allUniWP)
            {
                comboBoxWP.Items.Add(pItem);
            }
        }

        private void comboBoxSalesOrder_SelectedIndexChanged(object sender, EventArgs e)
        {

            // A fresh view is built on every change, so the filter always starts from the whole
            // table and not from the previous view.
            dv = new DataView(dtc);


            ComboBox cb = (ComboBox)sender;
            string stringFilter = (string)cb.SelectedItem;
            // A null or empty selection leaves the grid binding unchanged.
            if (!string.IsNullOrEmpty(stringFilter))
            {
                if (comboBoxWP.Text.Equals(""))
                {
                    // Single quotes are doubled to keep the RowFilter literal intact, e.g. A'B
                    // becomes 'A''B'. ORDER and WP must exist as column names in the SAP table.
                    dv.RowFilter = "ORDER = '" + stringFilter.Replace("'", "''") + "'";
                }
                else
                {
                    // When a work package is already chosen, both conditions are combined so the
                    // two combo boxes narrow the rows together.
                    dv.RowFilter = "ORDER = '" + stringFilter.Replace("'", "''") + "' AND WP = '" + comboBoxWP.Text.Replace("'", "''") + "'";
                }
                dataGridView1.DataSource = dv;
                refreshTable();
            }
        }

        private void comboBoxWP_SelectedIndexChanged(object sender, EventArgs e)
        {

            dv = new DataView(dtc);


            ComboBox cb = (ComboBox)sender;
            string stringFilter = (string)cb.SelectedItem;
            if (!string.IsNullOrEmpty(stringFilter))
            {
                if (comboBoxSalesOrder.Text.Equals(""))
                {
                    // Mirrors the sales-order handler with the roles of the two combo boxes
                    // swapped.
                    dv.RowFilter = "WP = '" + stringFilter.Replace("'", "''") + "'";
                }
                else
                {
                    dv.RowFilter = "WP = '" + stringFilter.Replace("'", "''") + "' AND ORDER = '" + comboBoxSalesOrder.Text.Replace("'", "''") + "'";
                }
                dataGridView1.DataSource = dv;
                dataGridView1.Refresh();
            }
        }

        private void linkLabelResetFilter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // An empty RowFilter shows every row. Assigning it to dv also means a following delete
            // targets the whole table.
            dv = new DataView(dtc) { RowFilter = string.Empty };
            dataGridView1.DataSource = dv;
            refreshTable();
            comboBoxWP.Text = "";
            comboBoxSalesOrder.Text = "";
        }

        private void TableVariantForm_Resize(object sender, EventArgs e)
        {
            // Width and Height are the outer form size. For example, a width of 921 gives a grid
            // 776 wide and puts the buttons at x = 791, stacked at y 50, 80, 110 and 140.
            int currWidth = this.Width;
            int currHeight = this.Height;
            dataGridView1.Width = currWidth - 145;
            dataGridView1.Height = currHeight - 110;
            buttonRefreshData.Location = new System.Drawing.Point(currWidth - 130, 50);
            buttonAddEmptyRows.Location = new System.Drawing.Point(currWidth - 130, 80);
            buttonBackup.Location = new System.Drawing.Point(currWidth - 130, 110);
            buttonDelete.Location = new System.Drawing.Point(currWidth - 130, 140);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("All lines visible here are deleted. Orders or Work Packages that were filtered out are not deleted. Are you sure? You can't undo it.", "Confirm deletion", MessageBoxButtons.YesNo);
            if (dialogResult == DialogResult.Yes)
            {
                DataTable delTable = dtc.Clone();
                // Without any filter view, a new unfiltered view is used, so every row of dtc is
                // sent for deletion.
                DataView visibleRows = dv ?? new DataView(dtc);
                // Only the first five columns are copied into a clone of dtc's schema, which holds
                // no rows until filled here.
                foreach (DataRowView row in visibleRows)
                {
                    DataRow OrderRow = row.Row;
                    DataRow NewRow = delTable.NewRow();
                    NewRow[0] = OrderRow[0];
                    NewRow[1] = OrderRow[1];
                    NewRow[2] = OrderRow[2];
                    NewRow[3] = OrderRow[3];
                    NewRow[4] = OrderRow[4];
                    delTable.Rows.Add(NewRow);
                }
                SAPTableVariantConnection deleter = new SAPTableVariantConnection();
                deleter.deleteItems(delTable);
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void buttonAddEmptyRows_Click(object sender, EventArgs e)
        {
            // The inclusive bound adds 11 rows. The rows go into dtc, so they appear in a filtered
            // view only if their empty values match its filter.
            for (int i = 0; i <= 10; i++)
            {
                dtc.Rows.Add();
            }
        }

        private void buttonFinalCheck_Click(object sender, EventArgs e)
        {
            String[] tables = textBoxPO_MaterialList.Text.Split('\n');
            string EO_Number = textBoxECO_Number.Text;
            // Returns early here, while the two create handlers fall back to an empty work package
            // and report it in a message.
            if (comboBoxWorkPackageDep.SelectedItem == null)
            {
                MessageBox.Show("Work Package not selected!");
                return;
            }
            string WorkPackage = comboBoxWorkPackageDep.SelectedItem.ToString();
            //1. Load and check Selection Procedures
            SAP_NET_App.TestDataPR.MaintainDependencies mainDependenciesMaintainer = new SAP_NET_App.TestDataPR.MaintainDependencies();
            // Each result row is read as name, T value and status at positions 0, 1 and 2.
            DataTable MainDepResults = mainDependenciesMaintainer.loadDependencies(tables, WorkPackage);
            foreach (DataRow row in MainDepResults.Rows)
            {
                // The suffix decides the target box. Each name must be at least three characters
                // long, otherwise Substring throws. Rows ending in neither SEL nor QTY are not
                // shown.
                String lastChars = row[0].ToString().Substring(row[0].ToString().Length - 3, 3);
                if (lastChars.Equals("SEL"))
                {
                    // Appends to the existing text, so repeated checks add lines rather than
                    // replacing them, e.g. "NAME / T:x / Status:y".
                    textBoxMainDepResults.Text = textBoxMainDepResults.Text + row[0].ToString() + " / T:" + row[1].ToString() + " / Status:" + row[2].ToString() + "\r\n";
                }
                else if (lastChars.Equals("QTY"))
                {
                    textBoxMainDepResultsQty.Text = textBoxMainDepResultsQty.Text + row[0].ToString() + " / T:" + row[1].ToString() + " / Status:" + row[2].ToString() + "\r\n";
                }
            }
        }

        private void buttonCreateSel_Click(object sender, EventArgs e)
        {
            bool DepStatus = false;
            String[] tables = textBoxPO_MaterialList.Text.Split('\n');
            string EO_Number = textBoxECO_Number.Text;
            string WorkPackage = "";
            if (comboBoxWorkPackageDep.SelectedItem != null)
            {
                WorkPackage = comboBoxWorkPackageDep.SelectedItem.ToString();
            }
            // Only this step value differs from buttonCreateQty_Click, which passes "7".
            string TableStep = "5"; //Step 5 for selection and step 7 for quantity
            if (!EO_Number.Equals("") && !WorkPackage.Equals(""))
            {
                if (tables.Length != 0)
                {
                    SAP_NET_App.TestDataPR.MaintainDependencies mainDependenciesMaintainer = new SAP_NET_App.TestDataPR.MaintainDependencies();
                    // Any existing text in labelStatusSel stays unchanged unless this returns
                    // true.
                    DepStatus = mainDependenciesMaintainer.createDependencies(tables, EO_Number, WorkPackage, TableStep);
                }
                else
                {
                    MessageBox.Show("Please add at least one material!");
                }
            }
            else
            {
                MessageBox.Show("ECO or Work Package not selectec!");
            }
            if (DepStatus == true)
            {
                labelStatusSel.Text = "done";
            }
        }

        private void buttonCreateQty_Click(object sender, EventArgs e)
        {
            bool DepStatus = false;
            String[] tables = textBoxPO_MaterialList.Text.Split('\n');
            string EO_Number = textBoxECO_Number.Text;
            string WorkPackage = "";
            if (comboBoxWorkPackageDep.SelectedItem != null)
            {
                WorkPackage = comboBoxWorkPackageDep.SelectedItem.ToString();
            }
            // Apart from this step and the status label written, the logic is identical to
            // buttonCreateSel_Click.
            string TableStep = "7"; //Step 5 for selection and step 7 for quantity
            if (!EO_Number.Equals("") && !WorkPackage.Equals(""))
            {
                if (tables.Length != 0)
                {
                    SAP_NET_App.TestDataPR.MaintainDependencies mainDependenciesMaintainer = new SAP_NET_App.TestDataPR.MaintainDependencies();
                    DepStatus = mainDependenciesMaintainer.createDependencies(tables, EO_Number, WorkPackage, TableStep);
                }
                else
                {
                    MessageBox.Show("Please add at least one material!");
                }
            }
            else
            {
                MessageBox.Show("ECO or Work Package not selectec!");
            }
            if (DepStatus == true)
            {
                labelStatusQty.Text = "done";
            }
        }
    }
}
