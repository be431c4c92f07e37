namespace SAP_NET_App.DatabaseDownloads
{
    //Configuration (CUOBJ) of a sales order item
    public class CustomerConfig
    {
        public string SalesOrder { get; set; }
        public string SalesOrderItem { get; set; }
        public string Material { get; set; }
        public string Configuration { get; set; }

        /// <summary>
        /// Stores the four values exactly as passed; nothing is trimmed, checked or defaulted, so a
        /// null stays null.
        /// </summary>
        public CustomerConfig(string salesOrder, string salesOrderItem, string material, string configuration)
        {
            this.SalesOrder = salesOrder;
            this.SalesOrderItem = salesOrderItem;
            this.Material = material;
            this.Configuration = configuration;
        }
    }
}
