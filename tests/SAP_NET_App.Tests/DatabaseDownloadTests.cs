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
