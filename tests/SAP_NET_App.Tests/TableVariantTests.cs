using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfficeOpenXml;
using Xunit;

namespace SAP_NET_App.Tests
{
    public class TableVariantTests
    {
        // The entries of ORDER_BOM_QTY in the stand-in, one string a line: ORDER/WP/material/quantity
        static string[] Entries()
        {
            // Lines keep the order in which each line number first appears. First throws if a line
            // lacks one of the four characteristics.
            return Sap.Table("VTENTRIES").Where(e => (string)e["VTNAM"] == "ORDER_BOM_QTY")
                .GroupBy(e => (string)e["VTLINENO"])
                .Select(g => string.Join("/", new[] { "VC_REF_ORDER", "VC_REF_WP", "VC_REF_PT_NUM", "VC_REF_PT_QTY" }
                    .Select(c => (string)g.First(e => (string)e["VTCHARACT"] == c)["VTVALUE"]))).ToArray();
        }

        static DataGridView Grid(TableVariantForm form) { return Sap.Field<DataGridView>(form, "dataGridView1"); }
        static DataTable Table(TableVariantForm form) { return Sap.Field<DataTable>(form, "dtc"); }

        static string[] Visible(TableVariantForm form)
        {
            var source = Grid(form).DataSource;
            // The source is a DataView when a filter is set and the DataTable itself otherwise.
            var rows = source is DataView ? ((DataView)source).Cast<DataRowView>().Select(v => v.Row) : ((DataTable)source).Rows.Cast<DataRow>();
            // Columns 0 to 4 are ID, order, WP, material and quantity, e.g.
            // "1:0498000071/VC_ELE-I-WPEP/231201/2".
            return rows.Select(r => r[0] + ":" + r[1] + "/" + r[2] + "/" + r[3] + "/" + r[4]).ToArray();
        }

        static void ClickUpdate(TableVariantForm form, int row)
        {
            // Row -1 stands for the header row.
            Sap.Call(form, "dataGridView1_CellClick", null, new DataGridViewCellEventArgs(Grid(form).Columns["update_column"].Index, row));
        }

        [Fact]
        public void OpeningShowsTheEntriesAndFillsTheFilters()
        {
            Sap.Reset();
            var form = new TableVariantForm();
            Assert.Equal(new[] { "1:0498000071/VC_ELE-I-WPEP/231201/2", "2:0498000071/VC_ELE-I-WPEP/231305/1", "3:0498000071/VC_CYC-I-WP08/PT-100245/4",
                "4:0498000108/VC_ELE-I-WPEP/231201/3", "5:0498000108/VC_CYC-I-WP08/PT-100245/1" }, Visible(form));
            // Each filter lists every value once, in sorted order.
            Assert.Equal(new object[] { "0498000071", "0498000108" }, Sap.Field<ComboBox>(form, "comboBoxSalesOrder").Items.Cast<object>());
            Assert.Equal(new object[] { "VC_CYC-I-WP08", "VC_ELE-I-WPEP" }, Sap.Field<ComboBox>(form, "comboBoxWP").Items.Cast<object>());
            Assert.Equal("Rows: 5/5", Sap.Field<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
        }

        // Sales order alone, then with the work package, work package alone, and reset
        [Fact]
        public void FiltersCombineSalesOrderAndWorkPackage()
        {
            Sap.Reset();
            var form = new TableVariantForm();
            var orders = Sap.Field<ComboBox>(form, "comboBoxSalesOrder");
            var packages = Sap.Field<ComboBox>(form, "comboBoxWP");
            // Setting SelectedItem raises the combo's change handler, which applies the filter.
            orders.SelectedItem = "0498000071";
            Assert.Equal(new[] { "1", "2", "3" }, Visible(form).Select(r => r.Split(':')[0]));
            packages.SelectedItem = "VC_CYC-I-WP08";
            Assert.Equal(new[] { "3" }, Visible(form).Select(r => r.Split(':')[0]));

            Sap.Call(form, "linkLabelResetFilter_LinkClicked", null, null);
            Assert.Equal(5, Visible(form).Length);
            // The reset clears the combo text as well as the filter.
            Assert.Equal("", orders.Text);
            packages.SelectedItem = "VC_ELE-I-WPEP";
            Assert.Equal(new[] { "1", "2", "4" }, Visible(form).Select(r => r.Split(':')[0]));
            orders.SelectedItem = "0498000108";
            Assert.Equal(new[] { "4" }, Visible(form).Select(r => r.Split(':')[0]));
        }

        [Fact]
        public void UpdateWritesTheRowAndAnAddedRowBecomesANewEntry()
        {
            Sap.Reset();
            var form = new TableVariantForm();
            // This is the quantity of the second line, ID 2.
            Table(form).Rows[1][4] = "7";
            ClickUpdate(form, 1);
            Sap.Click(form, "buttonAddEmptyRows_Click");
            // The table holds five entries plus eleven empty rows. Index 5 is the first empty row.
            Assert.Equal(16, Table(form).Rows.Count);
            var added = Table(form).Rows[5];
            added[1] = "0498000112"; added[2] = "VC_CYC-I-WP08"; added[3] = "231410"; added[4] = "2";
            ClickUpdate(form, 5);

            Assert.Equal("0498000071/VC_ELE-I-WPEP/231305/7", Entries()[1]);
            Assert.Equal(6, Entries().Length);
            // Reloading drops the unsaved empty rows, which gives 6/6.
            Sap.Click(form, "buttonLoadData_Click");
            Assert.Equal("6:0498000112/VC_CYC-I-WP08/231410/2", Visible(form).Last());
            Assert.Contains("0498000112", Sap.Field<ComboBox>(form, "comboBoxSalesOrder").Items.Cast<string>());
            Assert.Equal("Rows: 6/6", Sap.Field<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
        }

        // Only the visible rows go, and only after Yes
        [Fact]
        public void DeleteRowsDeletesTheVisibleRowsAfterConfirmation()
        {
            Sap.Reset();
            var form = new TableVariantForm();
            Sap.Field<ComboBox>(form, "comboBoxSalesOrder").SelectedItem = "0498000071";
            // Answering No leaves all five entries.
            Sap.Answer("No", () => Sap.Click(form, "buttonDelete_Click"));
            Assert.Equal(5, Entries().Length);
            string message = Sap.Answer("Yes", () => Sap.Click(form, "buttonDelete_Click"));
            Assert.Contains("All lines visible here are deleted", message);
            Assert.Equal(new[] { "0498000108/VC_ELE-I-WPEP/231201/3", "0498000108/VC_CYC-I-WP08/PT-100245/1" }, Entries());
        }

        [Fact]
        public void ExportToExcelWritesTheEntries()
        {
            Sap.Reset();
            var form = new TableVariantForm();
            Sap.Click(form, "buttonBackup_Click");
            using (var package = new ExcelPackage(new FileInfo("out/TEST/ORDER_BOM_QTY.xlsx")))
            {
                var sheet = package.Workbook.Worksheets["ORDER_BOM_QTY"];
                Assert.Equal(new object[] { "ID", "ORDER", "WP", "MATERIAL", "QUANTITY" }, Enumerable.Range(1, 5).Select(c => sheet.Cells[1, c].Value));
                // Cells hold text. Sheet row 5 is entry 4, because row 1 is the header.
                Assert.Equal(new object[] { "4", "0498000108", "VC_ELE-I-WPEP", "231201", "3" }, Enumerable.Range(1, 5).Select(c => sheet.Cells[5, c].Value));
                // One header row plus five entries.
                Assert.Equal(6, sheet.Dimension.End.Row);
            }
        }

        static TableVariantForm Dependencies(string materials, string eco, string workPackage)
        {
            var form = new TableVariantForm();
            Sap.Field<TextBox>(form, "textBoxPO_MaterialList").Text = materials;
            Sap.Field<TextBox>(form, "textBoxECO_Number").Text = eco;
            // A null work package leaves the combo unselected.
            Sap.Field<ComboBox>(form, "comboBoxWorkPackageDep").SelectedItem = workPackage;
            return form;
        }

        // Names per work package and type; the quantity procedure's source lines stand first to last
        [Fact]
        public void CreateProceduresNamesThemPerWorkPackageAndType()
        {
            Sap.Reset();
            var form = Dependencies("231201\n231305", "PT-ECO-0855", "VC_CYC-I-WP08");
            Sap.Click(form, "buttonCreateSel_Click");
            Sap.Click(form, "buttonCreateQty_Click");
            Assert.Equal("done", Sap.Field<Label>(form, "labelStatusSel").Text);
            Assert.Equal("done", Sap.Field<Label>(form, "labelStatusQty").Text);

            var created = Sap.Table("CUKB").Where(d => (string)d["AENNR"] == "PT-ECO-0855").Select(d => d["KNNAM"] + "/" + d["KNART"] + "/" + d["KNSTA"]);
            // Type 5 is the selection procedure and type 7 the quantity procedure. Both lists are
            // sorted, so the table's row order does not matter.
            Assert.Equal(new[] { "CYC_231201_SEL/5/2", "CYC_231201_QTY/7/2", "CYC_231305_QTY/7/2", "CYC_231305_SEL/5/2" }.OrderBy(n => n), created.OrderBy(n => n));
            var source = Sap.Table("DEPSOURCE").Where(l => (string)l["KNNAM"] == "CYC_231305_QTY").Select(l => (string)l["LINE"]).ToList();
            Assert.Equal("* Table Read", source.First());
            // The fifth source line carries the material.
            Assert.Equal("VC_REF_PT_NUM = '231305',", source[4]);
            Assert.Equal("IF $SELF.VC_REF_PT_QTY SPECIFIED", source.Last());
        }

        [Fact]
        public void CreateWithoutEcoGivesItsMessageAndCreatesNothing()
        {
            Sap.Reset();
            var form = Dependencies("231201", "", "VC_ELE-I-WPEP");
            string message = Sap.Answer("OK", () => Sap.Click(form, "buttonCreateSel_Click"));
            Assert.Contains("ECO or Work Package not selectec!", message);
            // The label keeps its designer text, which shows that no step ran.
            Assert.Equal("labelStatusSel", Sap.Field<Label>(form, "labelStatusSel").Text);
            Assert.DoesNotContain(Sap.Table("CUKB"), d => ((string)d["KNNAM"]).Contains("ELE_231201_SEL") && (string)d["KNSTA"] == "2");
        }

        // Final check lists the selection and quantity procedures of the materials apart
        [Fact]
        public void FinalCheckListsTheProceduresByType()
        {
            Sap.Reset();
            var form = Dependencies("231201\n231305", "PT-ECO-0855", "VC_ELE-I-WPEP");
            Sap.Click(form, "buttonCreateQty_Click");
            Sap.Click(form, "buttonFinalCheck_Click");
            // Only the quantity procedures were created here. The selection procedure with status
            // 1 already exists in the sample data.
            Assert.Equal("ELE_231201_SEL / T:5 / Status:1\r\n", Sap.Field<TextBox>(form, "textBoxMainDepResults").Text);
            Assert.Equal("ELE_231201_QTY / T:7 / Status:2\r\nELE_231305_QTY / T:7 / Status:2\r\n", Sap.Field<TextBox>(form, "textBoxMainDepResultsQty").Text);
        }

        [Fact]
        public void ClickOnTheUpdateColumnsHeaderWritesNothing()
        {
            Sap.Reset();
            var form = new TableVariantForm();
            // A click on the header row writes nothing.
            ClickUpdate(form, -1);
            Assert.Equal(5, Entries().Length);
        }

        [Fact]
        public void FinalCheckWithoutWorkPackageGivesItsMessage()
        {
            Sap.Reset();
            var form = Dependencies("231201", "PT-ECO-0855", null);
            Assert.Contains("Work Package not selected!", Sap.Answer("OK", () => Sap.Click(form, "buttonFinalCheck_Click")));
            // The results box stays empty when the check is refused.
            Assert.Equal("", Sap.Field<TextBox>(form, "textBoxMainDepResults").Text);
        }
    }
}
