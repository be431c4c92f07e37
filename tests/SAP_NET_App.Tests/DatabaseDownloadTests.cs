using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SAP_NET_App.Tests
{
    public class DatabaseDownloadTests
    {
        static DatabaseDownloadForm Download(params string[] items)
        {
            var form = new DatabaseDownloadForm();
            var list = Sap.Field<CheckedListBox>(form, "checkedListBoxScope");
            for (int i = 0; i < list.Items.Count; i++)
                list.SetItemChecked(i, items.Contains(((CustomListBoxItem)list.Items[i]).Description));
            Sap.Click(form, "buttonDownloadAll_Click");
            Sap.WaitFor(() => form.allLables.Count == 2 * items.Length && form.allLables.Where((l, i) => i % 2 == 1).All(l => l.Text == "Done!"), 120);
            return form;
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
            list.SetItemChecked(1, true);
            list.SetItemChecked(4, true);
            Sap.Call(first, "DatabaseDownloads_FormClosed", null, null);
            var settings = typeof(DatabaseDownloadForm).Assembly.GetType("SAP_NET_App.Properties.Settings");
            ((System.Configuration.ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null)).Reload();

            var next = new DatabaseDownloadForm();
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
            Assert.Equal(42, items.Count);
            Assert.Equal("Vendors (LFA1)", items[0].Description);
            Assert.Equal("LFA1", items[0].FileName);
            Assert.Contains("class LFA1 : SAPConnectorInterface", File.ReadAllText("di/DatabaseDownloads/VendorsLFA1.cs"));
        }

        // Without the checkbox, or without a class name, Create writes no class; with no list yet it starts one
        [Fact]
        public void CreateWritesNoClassWithoutTheCheckboxAndStartsAMissingList()
        {
            Sap.Reset();
            var form = new DatabaseDownloadForm();
            File.Delete("di/DownloadItems.xml");
            Sap.Field<TextBox>(form, "textBoxDownloadItemDescription").Text = "Vendors (LFA1)";
            Sap.Field<TextBox>(form, "textBoxDownloadItemFilename").Text = "LFA1";
            Sap.Field<TextBox>(form, "textBoxClassname").Text = "VendorsLFA1";
            Sap.Click(form, "buttonCreateDownloadItem_Click");
            Sap.Field<CheckBox>(form, "checkBoxRFCTemplate").Checked = true;
            Sap.Field<TextBox>(form, "textBoxClassname").Text = "";
            Sap.Click(form, "buttonCreateDownloadItem_Click");
            Sap.Click(form, "buttonReloadList_Click");

            Assert.Empty(Directory.GetFiles("di/DatabaseDownloads"));
            var items = Sap.Field<CheckedListBox>(form, "checkedListBoxScope").Items.Cast<CustomListBoxItem>();
            Assert.Equal(new[] { "Vendors (LFA1)", "Vendors (LFA1)" }, items.Select(i => i.Description));
        }
    }
}
