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
    }
}
