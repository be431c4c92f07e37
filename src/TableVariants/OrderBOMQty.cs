/*
 * Carries one table line as plain strings, with ID holding the line number that updateSingleItem
 * sends.
 */
namespace SAP_NET_App.TableVariants
{
    //Entry of the variant table ORDER_BOM_QTY
    public class OrderBOMQty
    {
        public string ID { get; set; }
        public string SalesOrder { get; set; }
        public string WP { get; set; }
        public string Material { get; set; }
        public string Quantity { get; set; }
    }
}
