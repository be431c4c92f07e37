/*
 * Holds a material with its sales order, item, quantity text, storage location and stock type; the
 * constructor sets only the material.
 */
namespace SAP_NET_App.TestDataPR
{
    public class PackObject
    {
        public string SalesOrder { get; set; }
        public string SalesOrderItem { get; set; }
        public string Material { get; set; }
        public string Menge { get; set; }
        public string SLoc { get; set; }
        public string StockType { get; set; }

        public PackObject(string material)
        {
            this.Material = material;
        }
    }
}
