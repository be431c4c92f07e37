/*
 * xUnit tests drive TestDataPRForm and the CreatePO class without clicking through the UI:
 * Sap.Click calls a form handler by its method name, Sap.Field fetches a control by its field
 * name, and Sap.WaitForWorker blocks until the named background worker finishes. Each test calls
 * Sap.Reset first and then checks both the grid and the rows of the named tables from Sap.Table.
 * The helpers build on each other in the order the form needs: GetOrder loads the part requests,
 * CheckStock adds stock rows, CreateHU makes a handling unit, Pack assigns rows to it, and CheckHU
 * reads it back.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SAP_NET_App.TestDataPR;
using Xunit;

namespace SAP_NET_App.Tests
{
    public class TestDataPRTests
    {
        static DataGridView Grid(TestDataPRForm form) { return Sap.Field<DataGridView>(form, "dataGridViewPR"); }

        /// <summary>
        /// A null cell value becomes an empty string, so tests can compare empty cells with "".
        /// </summary>
        static string Cell(DataGridViewRow row, string column) { return (row.Cells[column].Value ?? "").ToString(); }

        static TestDataPRForm GetOrder()
        {
            var form = new TestDataPRForm();
            // The form is shown before its worker-backed button is clicked, as in every helper and
            // test here that waits on a worker.
            form.Show();
            Sap.Click(form, "buttonGetOrder_Click");
            Sap.WaitForWorker(form, "bw_PartRequestThread");
            return form;
        }

        static TestDataPRForm CheckStock()
        {
            var form = GetOrder();
            Sap.Click(form, "buttonCheckStock_Click");
            Sap.WaitForWorker(form, "bw_GetStockThread");
            return form;
        }

        static DataGridViewRow StockRow(TestDataPRForm form, string material)
        {
            // Picks the stock row of the material for sales order 0498000108, meaning a row with a
            // storage location. First throws if there is none, so it must run after CheckStock.
            return Grid(form).Rows.Cast<DataGridViewRow>().First(r => Cell(r, "MATNR") == material && Cell(r, "STOCKLOC") != "" && Cell(r, "VBELN") == "0498000108");
        }

        static string CreateHU(TestDataPRForm form)
        {
            Sap.Click(form, "buttonCreateHU_Click");
            Sap.Click(form, "buttonCopyDown_Click");
            // Copy Down puts the new unit into textBoxHU. Trailing blanks are trimmed so the value
            // compares with the HU grid cell, which is trimmed too.
            return Sap.Field<TextBox>(form, "textBoxHU").Text.TrimEnd();
        }

        static void Pack(TestDataPRForm form, params string[] materials)
        {
            foreach (string material in materials)
                StockRow(form, material).Cells["checkBoxColumn"].Value = true;
            Sap.Click(form, "buttonPackHU_Click");
        }

        static void CheckHU(TestDataPRForm form)
        {
            Sap.Click(form, "buttonCheckHU_Click");
            Sap.WaitForWorker(form, "bw_HandlingUnitsThread");
        }

        static string CreatePO(string salesOrder, string materials, bool standard)
        {
            var form = new TestDataPRForm();
            Sap.Field<TextBox>(form, "textBoxSalesOrder").Text = salesOrder;
            Sap.Field<TextBox>(form, "textBoxPO_MaterialList").Text = materials;
            // true selects the standard part request, false the M part request.
            Sap.Field<RadioButton>(form, standard ? "radioButtonPartRequest" : "radioButtonMPartRequest").Checked = true;
            Sap.Click(form, "buttonCreatePO_Click");
            // The result textbox is read back as the outcome. It is empty when nothing was
            // created, as the no-sales-order case shows.
            return Sap.Field<TextBox>(form, "textBoxPO_Ret").Text;
        }

        // Items 0010, 0020 for the requested materials, assigned to the sales order items and the order's WBS element
        [Fact]
        public void CreatePOFromTheStandardPartRequest()
        {
            Sap.Reset();
            // Carriage returns are stripped so the expected text does not depend on line endings.
            Assert.Equal("Standard PO created under the number 4500000013 / 4500000013\n", CreatePO("498000108", "231201\n231305", true).Replace("\r", ""));
            var items = Sap.Table("EKPO").Where(i => (string)i["EBELN"] == "4500000013").Select(i => i["EBELP"] + "/" + i["MATNR"] + "/" + i["WERKS"]);
            Assert.Equal(new[] { "0010/231201/5451", "0020/231305/5451" }, items);
            var accounts = Sap.Table("EKKN").Where(i => (string)i["EBELN"] == "4500000013").Select(i => i["VBELN"] + "/" + i["VBELP"] + "/" + i["PS_PSP_PNR"]);
            // Both items are assigned to the same sales order item 00010 and WBS element
            // K-00108-0010.
            Assert.Equal(new[] { "0498000108/00010/K-00108-0010", "0498000108/00010/K-00108-0010" }, accounts);
        }

        [Fact]
        public void CreatePOFromTheMPartRequestTakesItsItems()
        {
            Sap.Reset();
            Assert.StartsWith("Standard PO created under the number 4500000013", CreatePO("498000108", "PT-100245\n", false));
            var accounts = Sap.Table("EKKN").Where(i => (string)i["EBELN"] == "4500000013").Select(i => i["VBELP"] + "/" + i["PS_PSP_PNR"]);
            // For the M part request, the item comes from the request itself, here 000020, rather
            // than from item 00010.
            Assert.Equal(new[] { "000020/K-00108-0010" }, accounts);
        }

        // No sales order: nothing; materials without a part request: SAP's message
        [Fact]
        public void CreatePOWithoutSalesOrderOrRequestedMaterialCreatesNothing()
        {
            Sap.Reset();
            Assert.Equal("", CreatePO("", "231201", true));
            // An unknown material reaches SAP and returns its message. The EKKO count of 2 after
            // both calls shows that neither call added a header.
            Assert.Equal("No items transferred / \n", CreatePO("498000108", "999999", true));
            Assert.Equal(2, Sap.Table("EKKO").Count);
        }

        [Fact]
        public void CaptureLaborPostsAnActivityAllocation()
        {
            Sap.Reset();
            Sap.Click(new TestDataPRForm(), "buttonCaptureLabor_Click");
            // Single also asserts that exactly one CO line item was posted, with a matching COBK
            // header.
            var item = Sap.Table("COEP").Single();
            Assert.Equal("1000000001", (string)item["BELNR"]);
            Assert.Equal("K-00108-0010", (string)item["POSID"]);
            Assert.Equal("1000000001", (string)Sap.Table("COBK").Single()["BELNR"]);
        }

        // Stock type per SBDKZ and DCHECK: 1 is sales order stock, 2 plant stock unless disassembled, else not defined
        [Fact]
        public void GetOrderShowsThePartRequestsWithTheirStockType()
        {
            Sap.Reset();
            var form = GetOrder();
            var rows = Grid(form).Rows.Cast<DataGridViewRow>().Select(r => Cell(r, "SR") + "/" + Cell(r, "MATNR") + "/" + Cell(r, "STOCKTYPE")).ToArray();
            // The SR values come in order 1 to 7, and labelCountRows must agree with the seven
            // rows.
            Assert.Equal(new[] { "1/231201/SO Stock", "2/231305/Plant Stock", "3/PT-100245/SO Stock", "4/231410/SO Stock", "5/PT-100300/Not def.",
                "6/231305/SO Stock", "7/PT-100245/Plant Stock" }, rows);
            Assert.Equal("7", Sap.Field<Label>(form, "labelCountRows").Text);
        }

        [Fact]
        public void CheckStockAddsTheSalesOrderStockOfTheItems()
        {
            Sap.Reset();
            var form = CheckStock();
            var stock = Grid(form).Rows.Cast<DataGridViewRow>().Where(r => Cell(r, "STOCKLOC") != "")
                .Select(r => Cell(r, "SR") + "/" + Cell(r, "MATNR") + "/" + Cell(r, "VBELN") + "/" + Cell(r, "POSNR") + "/" + Cell(r, "STOCKLOC") + "/" + Cell(r, "STOCKAVAIL"));
            // Only rows with a storage location are stock rows. Sorting makes the check
            // independent of the order in which the worker inserted them.
            Assert.Equal(new[] { "1/231201/0498000108/00010/PT01/5", "3/PT-100245/0498000108/00020/PT01/6", "4/231410/0498000108/00020/PT02/1" }, stock.OrderBy(s => s));
            // A stock row's checkbox must be editable, or Pack could not select it.
            Assert.False(StockRow(form, "231201").Cells["checkBoxColumn"].ReadOnly);
        }

        [Fact]
        public void CreateHUShowsTheNewHandlingUnitAndCopyDownTakesIt()
        {
            Sap.Reset();
            var form = new TestDataPRForm();
            Assert.Equal("7000000847", CreateHU(form));
            // The result box shows the external id padded to 20 digits: 7000000847 becomes
            // 00000000007000000847, the EXIDV stored in VEKP with status 0001.
            Assert.Equal("00000000007000000847\n", Sap.Field<TextBox>(form, "textBoxHU_Result").Text.Replace("\r", ""));
            Assert.Contains(Sap.Table("VEKP"), h => (string)h["EXIDV"] == "00000000007000000847" && (string)h["STATUS"] == "0001");
        }

        // Pack HU shows the unit in the packed rows; Check HU reads it back with its status text
        [Fact]
        public void PackHUAndCheckHUShowTheHandlingUnitOfTheRows()
        {
            Sap.Reset();
            var form = CheckStock();
            string hu = CreateHU(form);
            Pack(form, "231201", "PT-100245");
            Assert.Equal(hu, Cell(StockRow(form, "231201"), "HU").TrimEnd());
            // SONUM joins the sales order and a six-digit item: 0498000108 with 000010 gives
            // 0498000108000010, one entry per packed material.
            Assert.Equal(new[] { "0498000108000010", "0498000108000020" }, Sap.Table("VEPO").Where(p => (string)p["VENUM"] == "0001712103").Select(p => (string)p["SONUM"]).OrderBy(n => n));

            CheckHU(form);
            var rows = Grid(form).Rows.Cast<DataGridViewRow>().Where(r => Cell(r, "VBELN") == "0498000108" && Cell(r, "HU") != "")
                .Select(r => Cell(r, "MATNR") + "/" + Cell(r, "HU") + "/" + Cell(r, "STATUS") + "/" + Cell(r, "EXIDV2")).Distinct().OrderBy(r => r);
            Assert.Equal(new[] { "231201/" + hu + "/Stock @ non-HU/", "231410/7000000846/Planned/CR-12", "PT-100245/" + hu + "/Stock @ non-HU/" }, rows);
        }

        [Fact]
        public void PackHUWithoutHandlingUnitOrLoadedRowsGivesItsMessage()
        {
            Sap.Reset();
            var form = new TestDataPRForm();
            // Sap.Answer presses OK on the message box raised by the action and returns its text.
            // This first click runs with the form's initial HU text and no loaded rows.
            Assert.Contains("Load and select the materials to be packed!", Sap.Answer("OK", () => Sap.Click(form, "buttonPackHU_Click")));
            Sap.Field<TextBox>(form, "textBoxHU").Text = "";
            // Only after textBoxHU is emptied does the handling-unit message appear. VEPO keeps
            // its 3 rows either way.
            Assert.Contains("Enter a Handling Unit!", Sap.Answer("OK", () => Sap.Click(form, "buttonPackHU_Click")));
            Assert.Equal(3, Sap.Table("VEPO").Count);
        }

        // The content leaves the sales order stock of its storage location as a posted document; the unit is in stock
        [Fact]
        public void MoveHUPostsTheGoodsMovementOfTheContent()
        {
            Sap.Reset();
            var form = CheckStock();
            string hu = CreateHU(form);
            Pack(form, "PT-100245");
            Sap.Click(form, "buttonMoveHU_Click");

            var line = Sap.Table("MSEG").Single();
            // One string checks the document number, movement type 311, material, from PT01 to
            // HUTR, sales order item and quantity, all at once.
            Assert.Equal("4900000001/311/PT-100245/PT01/HUTR/0498000108/000020/4", line["MBLNR"] + "/" + line["BWART"] + "/" + line["MATNR"] + "/" + line["LGORT"] + "/" + line["UMLGO"] + "/" + line["KDAUF"] + "/" + line["KDPOS"] + "/" + line["MENGE"]);
            CheckHU(form);
            // After the move, Check HU reports the content as in the handling unit instead of
            // Stock @ non-HU.
            Assert.Equal("Stock @ HU", Cell(StockRow(form, "PT-100245"), "STATUS"));
        }

        [Fact]
        public void CleanUpMarksTheRowsWithAnOutboundDelivery()
        {
            Sap.Reset();
            var form = GetOrder();
            Sap.Click(form, "buttonCleanUp_Click");
            // Clean Up marks rows by a blue background, and only SR 4 has an outbound delivery.
            var marked = Grid(form).Rows.Cast<DataGridViewRow>().Where(r => r.DefaultCellStyle.BackColor == System.Drawing.Color.Blue).Select(r => Cell(r, "SR"));
            Assert.Equal(new[] { "4" }, marked);
        }

        // A second order of the same instance takes only its own materials
        [Fact]
        public void CreatePOTwiceOrdersOnlyTheMaterialsOfEachCall()
        {
            Sap.Reset();
            var po = new CreatePO();
            po.loadDataSPR("498000108", new[] { "231201" });
            // The second call on the same instance creates 4500000014, which must not repeat
            // 231201 from the first call.
            po.loadDataSPR("498000108", new[] { "231305" });
            Assert.Equal(new[] { "231305" }, Sap.Table("EKPO").Where(i => (string)i["EBELN"] == "4500000014").Select(i => (string)i["MATNR"]));
        }

        // No material: the error of the part request read, and no order
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreatePOWithoutMaterialsGivesItsError(bool standard)
        {
            Sap.Reset();
            // ThrowsAny accepts any exception type. Only the message prefix of the failed part
            // request read is checked.
            Assert.StartsWith("Error when reading the part requests", Assert.ThrowsAny<System.Exception>(() => CreatePO("498000108", "", standard)).Message);
            Assert.Equal(2, Sap.Table("EKKO").Count);
        }

        // A failed read shows its error and Get Order can be pressed again
        [Fact]
        public void GetOrderWithoutThePartRequestTableGivesItsError()
        {
            Sap.Reset();
            // Removing the table file after Reset makes the read of ZPT_PART_REQT fail.
            System.IO.File.Delete("sapdata/ZPT_PART_REQT.json");
            var form = new TestDataPRForm();
            form.Show();
            string message = Sap.Answer("OK", () => { Sap.Click(form, "buttonGetOrder_Click"); Sap.WaitForWorker(form, "bw_PartRequestThread"); });
            Assert.Contains("Table ZPT_PART_REQT is not available", message);
            // After the error, buttonGetOrder is enabled again, so the read can be retried.
            Assert.True(Sap.Field<Button>(form, "buttonGetOrder").Enabled);
        }

        // SAP's refusal to pack is the error: no commit, no handling unit in the rows
        [Fact]
        public void PackHUIntoAnUnknownHandlingUnitGivesItsError()
        {
            Sap.Reset();
            var form = CheckStock();
            Sap.Field<TextBox>(form, "textBoxHU").Text = "7000009999";
            // The unit number is padded to 20 digits in SAP's error. Pack throws, so the checkbox
            // stays ticked, but no HU reaches the row and VEPO keeps 3 rows.
            Assert.Contains("Handling unit 00000000007000009999 does not exist", Assert.ThrowsAny<System.Exception>(() => Pack(form, "231201")).Message);
            Assert.Equal("", Cell(StockRow(form, "231201"), "HU"));
            Assert.Equal(3, Sap.Table("VEPO").Count);
        }
    }
}
