using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SAP_NET_App.Tests
{
    public class DatabaseDownloadTests
    {
        /// <summary>
        /// Checks exactly the named items, starts the download, and waits until every item has a
        /// non-empty status. That status can be Done! or an error.
        /// </summary>
        static DatabaseDownloadForm Run(params string[] items)
        {
            var form = new DatabaseDownloadForm();
            var list = Sap.Field<CheckedListBox>(form, "checkedListBoxScope");
            for (int i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, items.Contains(((CustomListBoxItem)list.Items[i]).Description));
            Sap.Click(form, "buttonDownloadAll_Click");
            // Each item adds two labels, a title at an even position and its status at the next
            // odd position, so n items give 2n labels.
            Sap.WaitFor(() => form.allLables.Count == 2 * items.Length && form.allLables.Where((l, i) => i % 2 == 1).All(l => l.Text != ""), 120);
            return form;
        }

        static DatabaseDownloadForm Download(params string[] items)
        {
            var form = Run(items);
            // Unlike Run, Download also requires every item to have succeeded.
            Assert.All(form.allLables.Where((l, i) => i % 2 == 1), l => Assert.Equal("Done!", l.Text));
            return form;
        }

        // A download class as the window makes it, for the calls that the window does not make
        static object Downloader(string name)
        {
            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true.
            var worker = new System.ComponentModel.BackgroundWorker { WorkerReportsProgress = true };
            // The class is looked up by name in the application assembly and built with its
            // BackgroundWorker constructor.
            return System.Activator.CreateInstance(typeof(DatabaseDownloadForm).Assembly.GetType("SAP_NET_App." + name), worker);
        }

        // Each item ends in Done! with its files, each holding rows
        [Theory]
        [InlineData("Sales Orders (VBAK)", "VBAK")]
        [InlineData("Sales Order Items (VBAP)", "VBAP")]
        [InlineData("BOM - Material Link (MAST)", "MAST")]
        [InlineData("BOM - ProBeam in 5451", "CSAP_MAT_BOM_READ_VC_PROBEAM CSAP_MAT_BOM_READ_VC_PROBEAM_DEP CSAP_MAT_BOM_READ_VC_PB_ROOM_FEATURE CSAP_MAT_BOM_READ_VC_PB_ROOM_FEATURE_DEP")]
        [InlineData("BOMs in 545V", "CSAP_MAT_BOM_READ_545V CSAP_MAT_BOM_READ_545V_DEP")]
        [InlineData("Material Description (MAKT)", "MAKT")]
        [InlineData("Material Master (MARC 545V)", "MARC_545V")]
        [InlineData("Material Master (MARC 5451)", "MARC_5451")]
        [InlineData("Material Master (MARC Service)", "MARC_545V")]
        [InlineData("Projects (PROJ)", "PROJ")]
        [InlineData("Prod. Order (AFPO)", "AFPO")]
        [InlineData("Part Request (ZPT_PART_REQT)", "ZPT_PART_REQT")]
        [InlineData("M.-Part Request (ZPT_PART_REQT)", "ZTPT_PART_REQT")]
        [InlineData("Sales order & plant stock (MSKA/MARD)", "MSKA MARD")]
        [InlineData("Purchase order items (EKPO)", "EKPO")]
        [InlineData("Purchase order items (EKKO)", "EKKN")]
        [InlineData("Schedule Lines (VBEP)", "VBEP")]
        [InlineData("WBS Mapping (ZTFI_PT_WBS_MAP)", "ZTFI_PT_WBS_MAP")]
        [InlineData("Disassembled Parts (ZPT_DISASS_PARTS)", "ZPT_DISASS_PARTS")]
        [InlineData("WBS Elements (PRPS)", "PRPS")]
        [InlineData("Document descriptions (DRAT)", "DRAT")]
        [InlineData("Planned Orders (PLAF)", "PLAF")]
        [InlineData("Read Configurations", "CUSTOMER_CONFIGS")]
        [InlineData("Read Stock Req List (MD04)", "MD04_0498000071_545V")]
        [InlineData("Handling Units", "VEKP VEPO")]
        [InlineData("EFRE Labor (CATSDB)", "CATSDB")]
        [InlineData("Roles / Users / T-Codes", "AGR_USERS AGR_1251 USERS USERNAME")]
        [InlineData("Read Order Configurations", "ORDER_CONFIGS")]
        [InlineData("Std. PS Template (K-00001)", "PS_TEMPLATE PS_TEMPLATE_NETWORK")]
        [InlineData("Change Master", "AENR")]
        [InlineData("Dependencies", "DEPENDENCIES")]
        [InlineData("Configuration Profiles (CUCO)", "CUCO")]
        [InlineData("Actual Line Items (ACDOCA)", "ACDOCA")]
        [InlineData("Account Descriptions (SKAT)", "SKAT")]
        [InlineData("Message Status (NAST)", "NAST")]
        [InlineData("Order Master Data (AUFK)", "AUFK")]
        [InlineData("Routings (PLPO)", "PLPO PLKO MAPL")]
        [InlineData("Product Hierarchy", "ZSD_PH_HIER_BRF ZSD_PH_NODE")]
        [InlineData("MRP Tables Shippable Items", "MRPShippingData MDTB_Ind")]
        [InlineData("Document Info Record (DRAW)", "DRAW")]
        [InlineData("Configurator Details", "KMAT_CHARACTERISTICS KSML_508 KSML_510")]
        public void DownloadItemWritesItsFiles(string item, string files)
        {
            Sap.Reset();
            Download(item);
            // One item can write several files, space-separated. MARC Service writes MARC_545V as
            // well.
            foreach (string file in files.Split(' '))
                Assert.True(Sap.Output(file).Count > 0, file + " has no rows");
        }

        [Fact]
        public void SalesOrdersDownloadWritesTheOrdersOfVBAK()
        {
            Sap.Reset();
            Download("Sales Orders (VBAK)");
            var orders = Sap.Output("VBAK");
            Assert.Equal(new[] { "0498000071", "0498000108", "0498000112" }, orders.Select(o => (string)o["VBELN"]));
            Assert.Equal("PO-CLINIC-108", (string)orders[1]["BSTNK"]);
        }

        [Fact]
        public void AllItemsTogetherEachWriteTheirFiles()
        {
            Sap.Reset();
            var form = new DatabaseDownloadForm();
            var list = Sap.Field<CheckedListBox>(form, "checkedListBoxScope");
            for (int i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, true);
            Sap.Click(form, "buttonDownloadAll_Click");
            // 41 items give 82 labels. Every status must read Done! within the larger limit of
            // 300.
            Sap.WaitFor(() => form.allLables.Count == 82 && form.allLables.Where((l, i) => i % 2 == 1).All(l => l.Text == "Done!"), 300);
            Assert.Equal(41, list.Items.Count);
            foreach (var file in new[] { "VBAK", "MD04_0498000071_545V", "CUSTOMER_CONFIGS", "ORDER_CONFIGS", "USERNAME", "MRPShippingData", "KMAT_CHARACTERISTICS", "DEPENDENCIES" })
                Assert.True(Sap.Output(file).Count > 0, file + " has no rows");
        }

        [Fact]
        public void CheckedItemsAreCheckedAgainAtTheNextStart()
        {
            Sap.Reset();
            var first = new DatabaseDownloadForm();
            var list = Sap.Field<CheckedListBox>(first, "checkedListBoxScope");
            // FormClosed stores the checked items. Reload then re-reads the settings from storage,
            // so the next form cannot be reading values still held in memory.
            list.SetItemChecked(1, true);
            list.SetItemChecked(4, true);
            Sap.Call(first, "DatabaseDownloads_FormClosed", null, null);
            var settings = typeof(DatabaseDownloadForm).Assembly.GetType("SAP_NET_App.Properties.Settings");
            ((System.Configuration.ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null)).Reload();

            var next = new DatabaseDownloadForm();
            // The Load handler restores the checks from the settings.
            Sap.Click(next, "DatabaseDownloads_Load");
            Assert.Equal(new[] { 1, 4 }, Sap.Field<CheckedListBox>(next, "checkedListBoxScope").CheckedIndices.Cast<int>());
            Sap.Call(next, "DatabaseDownloads_FormClosed", null, null);
        }

        // Last Update names the items whose file exists, and only those
        [Fact]
        public void LastUpdateListsTheDownloadedItems()
        {
            Sap.Reset();
            var form = Download("Sales Orders (VBAK)", "Projects (PROJ)");
            Sap.Click(form, "buttonCheckLastUpdate_Click");
            var lines = Sap.Field<ListBox>(form, "listBoxConsole").Items.Cast<string>().Where(l => l.Contains("Last updated")).ToList();
            string today = System.DateTime.Now.ToString("dd-MM-yyyy");
            // Only the two downloaded items appear, in list order, each with today's date in
            // dd-MM-yyyy.
            Assert.Equal(new[] { "Sales Orders (VBAK) (Last updated:" + today + ")", "Projects (PROJ) (Last updated:" + today + ")" }, lines);
        }

        [Fact]
        public void CreateAddsTheItemThatReloadListShowsAndWritesTheClass()
        {
            Sap.Reset();
            var form = new DatabaseDownloadForm();
            Sap.Field<TextBox>(form, "textBoxDownloadItemDescription").Text = "Vendors (LFA1)";
            Sap.Field<TextBox>(form, "textBoxDownloadItemFilename").Text = "LFA1";
            Sap.Field<CheckBox>(form, "checkBoxRFCTemplate").Checked = true;
            Sap.Field<TextBox>(form, "textBoxClassname").Text = "VendorsLFA1";
            Sap.Click(form, "buttonCreateDownloadItem_Click");
            Sap.Click(form, "buttonReloadList_Click");

            var items = Sap.Field<CheckedListBox>(form, "checkedListBoxScope").Items.Cast<CustomListBoxItem>().ToList();
            // 41 listed items plus the new one make 42, and the new item goes first.
            Assert.Equal(42, items.Count);
            Assert.Equal("Vendors (LFA1)", items[0].Description);
            Assert.Equal("LFA1", items[0].FileName);
            // The generated class takes the filename, LFA1, while the source file takes the class
            // name.
            Assert.Contains("class LFA1 : SAPConnectorInterface", File.ReadAllText("di/DatabaseDownloads/VendorsLFA1.cs"));
        }

        // Without the checkbox, or without a class name, Create writes no class; with no list yet it starts one
        [Fact]
        public void CreateWritesNoClassWithoutTheCheckboxAndStartsAMissingList()
        {
            Sap.Reset();
            var form = new DatabaseDownloadForm();
            // With the list file gone, Create has to start a new one.
            File.Delete("di/DownloadItems.xml");
            Sap.Field<TextBox>(form, "textBoxDownloadItemDescription").Text = "Vendors (LFA1)";
            Sap.Field<TextBox>(form, "textBoxDownloadItemFilename").Text = "LFA1";
            Sap.Field<TextBox>(form, "textBoxClassname").Text = "VendorsLFA1";
            // The first Create runs without the checkbox. The second has the checkbox but an empty
            // class name. Neither writes a class, yet each adds an item, so the list holds two.
            Sap.Click(form, "buttonCreateDownloadItem_Click");
            Sap.Field<CheckBox>(form, "checkBoxRFCTemplate").Checked = true;
            Sap.Field<TextBox>(form, "textBoxClassname").Text = "";
            Sap.Click(form, "buttonCreateDownloadItem_Click");
            Sap.Click(form, "buttonReloadList_Click");

            Assert.Empty(Directory.GetFiles("di/DatabaseDownloads"));
            var items = Sap.Field<CheckedListBox>(form, "checkedListBoxScope").Items.Cast<CustomListBoxItem>();
            Assert.Equal(new[] { "Vendors (LFA1)", "Vendors (LFA1)" }, items.Select(i => i.Description));
        }

        // An empty selection gives Done! and an empty file, not a division by zero
        [Theory]
        [InlineData("Sales Orders (VBAK)", "VBAK", "VBAK")]
        [InlineData("Sales Order Items (VBAP)", "VBAP", "VBAP")]
        [InlineData("BOM - ProBeam in 5451", "STPO", "CSAP_MAT_BOM_READ_VC_PROBEAM")]
        [InlineData("Sales order & plant stock (MSKA/MARD)", "MSKA MARD", "MSKA MARD")]
        [InlineData("Purchase order items (EKPO)", "EKPO", "EKPO")]
        [InlineData("Schedule Lines (VBEP)", "VBEP", "VBEP")]
        [InlineData("WBS Mapping (ZTFI_PT_WBS_MAP)", "ZTFI_PT_WBS_MAP", "ZTFI_PT_WBS_MAP")]
        [InlineData("WBS Elements (PRPS)", "PRPS", "PRPS")]
        [InlineData("Planned Orders (PLAF)", "PLAF", "PLAF")]
        [InlineData("Projects (PROJ)", "PROJ", "PROJ")]
        [InlineData("Prod. Order (AFPO)", "AFPO", "AFPO")]
        [InlineData("Read Configurations", "VBAP", "CUSTOMER_CONFIGS")]
        [InlineData("Read Order Configurations", "VBAP", "ORDER_CONFIGS")]
        [InlineData("Read Stock Req List (MD04)", "VBAK", "")]
        [InlineData("Roles / Users / T-Codes", "AGR_USERS AGR_1251 USR21 ADRP", "AGR_USERS AGR_1251 USERS USERNAME")]
        [InlineData("Std. PS Template (K-00001)", "PRPSS PLPO", "PS_TEMPLATE PS_TEMPLATE_NETWORK")]
        [InlineData("Change Master", "AENR", "AENR")]
        [InlineData("Configuration Profiles (CUCO)", "CUCO", "CUCO")]
        [InlineData("Actual Line Items (ACDOCA)", "ACDOCA", "ACDOCA")]
        [InlineData("Account Descriptions (SKAT)", "SKAT", "SKAT")]
        [InlineData("Order Master Data (AUFK)", "AUFK", "AUFK")]
        [InlineData("Routings (PLPO)", "PLPO PLKO MAPL", "PLPO PLKO MAPL")]
        [InlineData("Product Hierarchy", "ZSD_PH_HIER_BRF ZSD_PH_NODE", "ZSD_PH_HIER_BRF ZSD_PH_NODE")]
        [InlineData("MRP Tables Shippable Items", "MDTB", "MDTB_Ind")]
        public void DownloadOfAnEmptySelectionWritesAnEmptyFile(string item, string tables, string files)
        {
            Sap.Reset();
            // An empty JSON array makes the table the item reads return no rows. The table read
            // and the file written can differ, as with STPO and CSAP_MAT_BOM_READ_VC_PROBEAM.
            foreach (string table in tables.Split(' '))
                File.WriteAllText("sapdata/" + table + ".json", "[]");
            Download(item);
            // RemoveEmptyEntries lets MD04, with no file given, check only that it ends in Done!.
            foreach (string file in files.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                Assert.Empty(Sap.Output(file));
        }

        // A failed download shows its error in place of Done!
        [Theory]
        [InlineData("Sales Order Items (VBAP)", "VBAP")]
        [InlineData("Part Request (ZPT_PART_REQT)", "ZPT_PART_REQT")]
        [InlineData("Read Stock Req List (MD04)", "ZPT_PART_REQT")]
        [InlineData("MRP Tables Shippable Items", "ZPT_PART_REQT")]
        [InlineData("MRP Tables Shippable Items", "MDKP")]
        [InlineData("MRP Tables Shippable Items", "MDTB")]
        public void FailedDownloadShowsItsError(string item, string table)
        {
            Sap.Reset();
            // Removing the table's data makes the read fail. allLables[1] is the status of the
            // single item.
            File.Delete("sapdata/" + table + ".json");
            var form = Run(item);
            Assert.Contains("Table " + table + " is not available", form.allLables[1].Text);
        }

        // Each item's progress has its own place below the one before
        [Fact]
        public void SeveralItemsGetTheirOwnProgressPlaces()
        {
            Sap.Reset();
            var form = Download("Sales Orders (VBAK)", "Sales Order Items (VBAP)", "BOM - Material Link (MAST)", "BOM - ProBeam in 5451", "BOMs in 545V");
            // Titles start at Y 10 and move down 60 per item. Each bar sits 15 below its title.
            Assert.Equal(new[] { 10, 70, 130, 190, 250 }, form.allLables.Where((l, i) => i % 2 == 0).Select(l => l.Location.Y));
            Assert.Equal(new[] { 25, 85, 145, 205, 265 }, form.allCustomProgressBars.Select(p => p.Location.Y));
        }

        // The download classes run again on the same instance: their tables start anew
        [Theory]
        [InlineData("SalesOrderVBAK", "GetSalesOrders", "VBAK")]
        [InlineData("SalesOrderItemsVBAP", "GetSalesOrderItems", "VBAP")]
        [InlineData("MaterialBOMLinkMAST", "GetMaterialBOMLink", "MAST")]
        [InlineData("MaterialDescriptionMAKT", "GetMaterialDescription", "MAKT")]
        [InlineData("MaterialMasterMARC_545V", "GetMaterialMaster", "MARC_545V")]
        [InlineData("PurchaseOrderItemsEKPO", "GetPurchaseOrderItems", "EKPO")]
        [InlineData("PurchaseOrderItemsEKPO", "GetPurchaseOrderAccountAssignment", "EKKN")]
        [InlineData("StockMSKA", "GetSalesStockToFile", "MSKA")]
        [InlineData("StockMSKA", "GetPlantStock", "MARD")]
        [InlineData("ScheduleLinesVBEP", "GetScheduleLines", "VBEP")]
        [InlineData("HandlingUnits", "GetAllHandlingUnitSince2020", "VEKP")]
        [InlineData("HandlingUnits", "GetAllHandlingUnitContentSince2020", "VEPO")]
        [InlineData("ProjectPROJSTemplate", "GetPsTemplateWBS", "PS_TEMPLATE")]
        [InlineData("ProjectPROJSTemplate", "GetPsTemplateNetwork", "PS_TEMPLATE_NETWORK")]
        [InlineData("Authorizations", "GetUsersToRoles", "AGR_USERS")]
        [InlineData("ConfigurationProfilesCUCO", "LoadConfigurationProfiles", "CUCO")]
        [InlineData("ActualLineItemsACDOCA", "loadLineItems", "ACDOCA")]
        [InlineData("AccountDescriptionsSKAT", "loadDescriptions", "SKAT")]
        [InlineData("MessageStatusNAST", "loadMessages", "NAST")]
        [InlineData("OrderMasterDataAUFK", "loadOrders", "AUFK")]
        public void DownloadRunsTwiceOnTheSameInstance(string type, string method, string file)
        {
            Sap.Reset();
            object downloader = Downloader(type);
            var parameters = downloader.GetType().GetMethod(method).GetParameters();
            // int parameters get 100 as pbSections, a parameter named plant gets 545V, other
            // strings get TEST, and anything else, such as the progress bar, gets null.
            object[] args = parameters.Select(p => p.ParameterType == typeof(int) ? 100 : p.Name == "plant" ? "545V" : p.ParameterType == typeof(string) ? (object)"TEST" : null).ToArray();
            Sap.Call(downloader, method, args);
            int rows = Sap.Output(file).Count;
            Sap.Call(downloader, method, args);
            // A second run must give the same row count, neither doubled nor lost.
            Assert.Equal(rows, Sap.Output(file).Count);
        }

        // Handling units and sales order stock of an order, read twice; an order without stock has none
        [Fact]
        public void HandlingUnitsOfASalesOrderAreReadTwiceOnTheSameInstance()
        {
            Sap.Reset();
            object units = Downloader("HandlingUnits");
            // The order number is passed without its leading zero, whereas VBAK holds 0498000108.
            var first = (System.Data.DataTable)Sap.Call(units, "GetHandlingUnitBySalesOrder", "TEST", "498000108");
            int rows = first.Rows.Count;
            Assert.Equal(rows, ((System.Data.DataTable)Sap.Call(units, "GetHandlingUnitBySalesOrder", "TEST", "498000108")).Rows.Count);
            object stock = Downloader("StockMSKA");
            Sap.Call(stock, "GetSalesStock", "TEST", "498000108");
            Assert.NotEmpty(((System.Data.DataTable)Sap.Call(stock, "GetSalesStock", "TEST", "498000108")).Rows);
            // An order number with no stock gives an empty table, not an error.
            Assert.Empty(((System.Data.DataTable)Sap.Call(stock, "GetSalesStock", "TEST", "498000999")).Rows);
        }

        [Fact]
        public void MaterialDescriptionReturnsTheNumberOfRows()
        {
            Sap.Reset();
            // The progress bar is null here. The returned count must equal the rows written to
            // MAKT.
            object rows = Sap.Call(Downloader("MaterialDescriptionMAKT"), "GetMaterialDescription", null, "TEST", 100);
            Assert.Equal(Sap.Output("MAKT").Count, rows);
        }

        // The sales order list writes the orders to VBAK, not an empty table over them
        [Fact]
        public void SalesOrderListWritesTheOrdersToVBAK()
        {
            Sap.Reset();
            object orders = Downloader("SalesOrderVBAK");
            // The overload is picked by its parameter types, since the name alone could match more
            // than one method.
            orders.GetType().GetMethod("GetSalesOrderList", new[] { typeof(CustomProgressBar), typeof(int) }).Invoke(orders, new object[] { null, 100 });
            Assert.Equal(new[] { "0498000071", "0498000108", "0498000112" }, Sap.Output("VBAK").Select(o => (string)o["VBELN"]));
        }

        [Fact]
        public void LaborCarriesItsApprovalDate()
        {
            Sap.Reset();
            Download("EFRE Labor (CATSDB)");
            Assert.Equal(new[] { "2026-11-05", "2026-11-06" }, Sap.Output("CATSDB").Select(r => (string)r["APDAT"]));
        }

        // A semicolon in the description stays in it and moves no other field
        [Fact]
        public void ChangeMasterKeepsASemicolonInTheDescription()
        {
            Sap.Reset();
            // The description gets a semicolon, the same character as the RFC delimiter. The
            // fields after it must still hold their own values.
            File.WriteAllText("sapdata/AENR.json", File.ReadAllText("sapdata/AENR.json").Replace("Beam line dependencies", "Beam line; dependencies"));
            Download("Change Master");
            var change = Sap.Output("AENR").First(c => (string)c["AENNR"] == "PT-ECO-0850");
            Assert.Equal("Beam line; dependencies/USER01/2026-01-10/NEW", change["AETXT"] + "/" + change["ANNAM"] + "/" + change["DATUV"] + "/" + change["AEGRU"]);
        }
    }
}
