/*
 * Holds one purchase order line: its PO item number, the material, and the sales order and item it
 * is assigned to.
 */
namespace SAP_NET_App.TestDataPR
{
    public class POitem
    {
        public int Item { get; set; }
        public string SalesOrder { get; set; }
        public string SalesOrderItem { get; set; }
        public string Material { get; set; }
        public string WBS { get; set; }

        public POitem(string material)
        {
            this.Material = material;
        }
    }
}
