/*
 * Reads stock data from the remote system through RFC_READ_TABLE in three independent methods. The
 * first exports sales order stock for a document number range to the Json helper and returns its
 * row count. The second returns one sales order's stock at plant 5451 as a wider 15-column table
 * without writing it. The third reads storage location stock at that plant, writes it and returns
 * it. Each resolves the destination itself, splits every semicolon-delimited WA line by position
 * and reports per-row progress through the shared BackgroundWorker, and each result has its own
 * DataTable field.
 */
using SAP.Middleware.Connector;
using System;
using System.Data;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;


namespace SAP_NET_App
{
    class StockMSKA : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        /// <summary>
        /// Kept apart from dt and from each other because GetSalesStock and GetPlantStock return
        /// these instances directly; the next call to the same method resets the very object the
        /// caller already holds.
        /// </summary>
        private DataTable dtSalesStock = new DataTable();
        private DataTable dtPlantStock = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public StockMSKA(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Exports sales order stock for VBELN 0498000000 to 0498999999 to the Json helper under
        /// the name MSKA and returns the number of rows read. A null destination returns 0 without
        /// writing anything.
        /// </summary>
        public int GetSalesStockToFile(string destinationName, int pbSections)
        {
            int rowsExported = 0;
            dt.Reset();

            dt.Columns.Add("KALAB");
            dt.Columns.Add("LGORT");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("VBELN");       
            dt.Columns.Add("WERKS");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {

                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction func = repo.CreateFunction("RFC_READ_TABLE");

                    func.SetValue("QUERY_TABLE", "MSKA");
                    func.SetValue("DELIMITER", ";");
                    func.SetValue("NO_DATA", "");

                    // Field order here must match the rowData indexes in the loop: KALAB is index
                    // 0, and so on through WERKS at index 5.
                    IRfcTable fields = func.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KALAB");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LGORT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "WERKS");

                    IRfcTable options = func.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "VBELN BETWEEN '0498000000' AND '0498999999'");
                    
                    func.Invoke(rfcDestination);

                    IRfcTable data = func.GetTable("DATA");

                    int count = data.Count;

                    // Gives the progress step per row. For pbSections 50 and 200 rows it is 0.25,
                    // so the first report is 0, because Convert.ToInt32 rounds 0.25 down, and the
                    // last row reaches 50.
                    decimal percentSegment = count > 0 ? pbSections / (decimal)count : 0;
                    decimal percent = percentSegment;

                    foreach (IRfcStructure structure in data)
                    {   
                        String rowString = structure.GetValue("WA").ToString();

                        String[] rowData = rowString.Split(';');

                        DataRow dr = dt.NewRow();
                        // Only KALAB and MATNR are trimmed; the other columns keep any padding
                        // present in the returned WA text.
                        dr["KALAB"] = rowData[0].ToString().Trim();
                        dr["LGORT"] = rowData[1].ToString();
                        dr["MATNR"] = rowData[2].ToString().Trim();
                        dr["POSNR"] = rowData[3].ToString();
                        dr["VBELN"] = rowData[4].ToString();
                        dr["WERKS"] = rowData[5].ToString();
                        dt.Rows.Add(dr);
                        rowsExported++;
                        bw.ReportProgress(Convert.ToInt32(percent));
                        percent = percent + percentSegment;

                    }

                    json.serialize(dt, "MSKA");
                }

                return rowsExported;
            }
            catch (Exception ex)
            {
                // Only the prefixed message text is carried into the new exception; the original
                // exception object is not attached.
                throw new Exception("Get sales order stock (MSKA) error: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the plant 5451 stock of one sales order. KALAB goes to STOCKAVAIL and LGORT to
        /// STOCKLOC, while MATNR, POSNR and VBELN keep their names. SR is set to 0 and the
        /// remaining columns stay empty. Nothing is written to file, and no row count is kept.
        /// </summary>
        public DataTable GetSalesStock(string destinationName, string salesOrder)
        {
            // The range is fixed at 100, so the last row reports about 100 whatever the row count.
            int pbSections = 100;
            dtSalesStock.Reset();

            // SR is the only typed column and holds an int; every other column holds strings.
            dtSalesStock.Columns.Add("SR", typeof(int));
            dtSalesStock.Columns.Add("MATNR");
            dtSalesStock.Columns.Add("ARKTX");
            dtSalesStock.Columns.Add("MENGE");
            dtSalesStock.Columns.Add("DCHECK");
            dtSalesStock.Columns.Add("SBDKZ");
            dtSalesStock.Columns.Add("VBELN_D");
            dtSalesStock.Columns.Add("STOCKTYPE");
            dtSalesStock.Columns.Add("STOCKAVAIL");
            dtSalesStock.Columns.Add("STOCKLOC");
            dtSalesStock.Columns.Add("VBELN");
            dtSalesStock.Columns.Add("POSNR");
            dtSalesStock.Columns.Add("HU");
            dtSalesStock.Columns.Add("STATUS");
            dtSalesStock.Columns.Add("EXIDV2");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {

                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction func = repo.CreateFunction("RFC_READ_TABLE");

                    func.SetValue("QUERY_TABLE", "MSKA");
                    func.SetValue("DELIMITER", ";");
                    func.SetValue("NO_DATA", "");

                    // Five fields are requested; WERKS is used only in the WHERE clause and is not
                    // read back.
                    IRfcTable fields = func.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KALAB");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LGORT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");

                    IRfcTable options = func.GetTable("OPTIONS");
                    options.Append();
                    // The two OPTIONS lines join into one WHERE clause, hence the trailing AND. A
                    // 0 is put in front of the order number, so 498000123 becomes 0498000123 and
                    // null becomes just 0. Single quotes are doubled, so a value such as a'b stays
                    // inside the literal as a''b.
                    options.SetValue("TEXT", "(VBELN EQ '0" + (salesOrder ?? "").Replace("'", "''") + "') AND ");
                    options.Append();
                    options.SetValue("TEXT", "(WERKS EQ '5451')");

                    func.Invoke(rfcDestination);

                    IRfcTable data = func.GetTable("DATA");

                    int count = data.Count;

                    decimal percentSegment = count > 0 ? pbSections / (decimal)count : 0;
                    decimal percent = percentSegment;

                    foreach (IRfcStructure structure in data)
                    {
                        String rowString = structure.GetValue("WA").ToString();

                        String[] rowData = rowString.Split(';');

                        DataRow dr = dtSalesStock.NewRow();
                        dr["STOCKAVAIL"] = rowData[0].ToString().Trim();
                        dr["STOCKLOC"] = rowData[1].ToString().Trim();
                        dr["MATNR"] = rowData[2].ToString().Trim();
                        // Leading zeros are stripped: 000010 becomes 10, while an all-zero item
                        // number becomes an empty string.
                        dr["POSNR"] = rowData[3].ToString().TrimStart('0');
                        dr["VBELN"] = rowData[4].ToString();
                        dr["SR"] = 0;
                        dtSalesStock.Rows.Add(dr);

                        bw.ReportProgress(Convert.ToInt32(percent));
                        percent = percent + percentSegment;

                    }
                }

                return dtSalesStock;
            }
            catch (Exception ex)
            {
                throw new Exception("Get sales order stock (MSKA) error: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads MARD rows for plant 5451 with LABST above zero, writes them to the Json helper
        /// under the name MARD, and returns the same table instance.
        /// </summary>
        public DataTable GetPlantStock(CustomProgressBar pb, string destinationName)
        {
            int pbSections = 100;
            dtPlantStock.Reset();

            dtPlantStock.Columns.Add("MATNR");
            dtPlantStock.Columns.Add("LGORT");
            dtPlantStock.Columns.Add("LABST");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {

                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction func = repo.CreateFunction("RFC_READ_TABLE");

                    func.SetValue("QUERY_TABLE", "MARD");
                    func.SetValue("DELIMITER", ";");
                    func.SetValue("NO_DATA", "");

                    IRfcTable fields = func.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LGORT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LABST");

                    IRfcTable options = func.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "(WERKS EQ '5451') AND ");
                    options.Append();
                    // LABST is compared with the quoted literal '0', continuing the WHERE clause
                    // begun by the line above.
                    options.SetValue("TEXT", "(LABST > '0')");

                    func.Invoke(rfcDestination);

                    IRfcTable data = func.GetTable("DATA");

                    int count = data.Count;

                    decimal percentSegment = count > 0 ? pbSections / (decimal)count : 0;
                    decimal percent = percentSegment;

                    foreach (IRfcStructure structure in data)
                    {

                        String rowString = structure.GetValue("WA").ToString();

                        String[] rowData = rowString.Split(';');

                        DataRow dr = dtPlantStock.NewRow();
                        dr["MATNR"] = rowData[0].ToString().Trim();
                        dr["LGORT"] = rowData[1].ToString().Trim();
                        dr["LABST"] = rowData[2].ToString().Trim();
                        dtPlantStock.Rows.Add(dr);

                        bw.ReportProgress(Convert.ToInt32(percent));
                        percent = percent + percentSegment;

                    }
                }

                // This call sits outside the destination check, so a null destination still writes
                // a table that has the three columns but no rows.
                json.serialize(dtPlantStock, "MARD");


                return dtPlantStock;
            }
            catch (Exception ex)
            {
                throw new Exception("Get sales order stock (MSKA) error: " + ex.Message);
            }
        }
    }
}
