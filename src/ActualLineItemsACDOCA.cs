using System;
using System.Linq;
using SAP.Middleware.Connector;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;
using System.Data;

namespace SAP_NET_App
{
    /// <summary>
    /// Downloads filtered line items from ACDOCA through RFC_READ_TABLE and writes them to
    /// ACDOCA.json in this machine's own directory.
    /// </summary>
    class ActualLineItemsACDOCA : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;//RfcDestination object, this is the first object you must get, it is the source of all the other R/3 stuff
        public BackgroundWorker bw;//To display progress of download using background worker
        private string destinationName = ConfigurationManager.AppSettings["NAME"]; //get SAP machine setting from app.config

        //set json file class with server's name to save the file on the correct location (important if app runs on network sharing)
        //each server/computer saves it's file in its own directory and reads from the same directory
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        ////DataTable to receive data from SAP
        private DataTable dt = new DataTable();

        //database download form, this is the class that opens the app form
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ActualLineItemsACDOCA(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Same flow as the SKAT download. It rebuilds the table on each call, and any failure is
        /// rethrown with only the "Download error: " prefix and the original message.
        /// </summary>
        public void loadLineItems(CustomProgressBar pb, int pbSections)
        {
            int rowCount = 0;

            //clear datatable before every download
            dt.Reset();

            //create columns
            dt.Columns.Add("RBUKRS");
            // Column names and order here, the FIELDS list and the index mapping below must stay
            // in step. All columns hold strings, so TSL and the dates are kept as text.
            dt.Columns.Add("GJAHR");
            dt.Columns.Add("BELNR");
            dt.Columns.Add("DOCLN");
            dt.Columns.Add("PS_PSPID");
            dt.Columns.Add("RACCT");
            dt.Columns.Add("PRCTR");
            dt.Columns.Add("RBUSA");
            dt.Columns.Add("TSL");
            dt.Columns.Add("SGTXT");
            dt.Columns.Add("USNAM");
            dt.Columns.Add("ACCAS");
            dt.Columns.Add("PS_POSID");
            dt.Columns.Add("BTTYPE");
            dt.Columns.Add("MAT_KDAUF");
            dt.Columns.Add("MAT_KDPOS");
            dt.Columns.Add("BUDAT");
            dt.Columns.Add("BLDAT");
            dt.Columns.Add("BLART");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("AUFNR");

            try
            {
                // If no destination object comes back, nothing is written and no error is raised.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);//Get a reference to the remote destination, see SAP.Middleware.Connector.RfcDestinationManager documentation for details
                if (rfcDestination != null)
                {
                    RfcRepository rfcRep = rfcDestination.Repository;//Get repository object from the destination object, the repository object enables you to retrieve metadata that describes the functions implemented in R/3

                    IRfcFunction rfcFunction = rfcRep.CreateFunction("RFC_READ_TABLE");//Prepare function RFC_READ_TABLE
                    rfcFunction.SetValue("QUERY_TABLE", "ACDOCA");//provide any import values that the function requires. To accomplish this, call the SetValue method of the IRfcFunction instance
                    // '#' must not occur in any value, including the free text in SGTXT. If it
                    // does, the later pieces shift into the wrong columns.
                    rfcFunction.SetValue("DELIMITER", "#");//set column delimiter to "#" to clearly separate columns when transfering data
                    rfcFunction.SetValue("NO_DATA", "");

                    //get metadata, load each desired field here, to get data from!
                    IRfcTable fields = rfcFunction.GetTable("FIELDS");
                    // FIELDS order fixes the piece order in WA: RBUKRS is piece 0 and AUFNR is
                    // piece 20. Each added field widens WA, and RFC_READ_TABLE fails when the
                    // selected widths plus delimiters exceed its line buffer.
                    fields.Append();
                    fields.SetValue("FIELDNAME", "RBUKRS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "GJAHR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BELNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "DOCLN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PS_PSPID");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "RACCT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PRCTR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "RBUSA");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "TSL");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SGTXT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "USNAM");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ACCAS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PS_POSID");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BTTYPE");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MAT_KDAUF");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MAT_KDPOS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BUDAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BLDAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BLART");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AUFNR");


                    IRfcTable options = rfcFunction.GetTable("OPTIONS");
                    options.Append();
                    // OPTIONS lines are joined into one WHERE clause. Every line but the last must
                    // end with " AND ", and the last must not.
                    options.SetValue("TEXT", "RLDNR EQ '0L' AND ");
                    options.Append();
                    options.SetValue("TEXT", "RBUKRS EQ '0545' AND ");
                    options.Append();
                    // GJAHR is compared with the literal as text, so the literal must keep four
                    // digits to match year order.
                    options.SetValue("TEXT", "GJAHR GT '2019' AND ");
                    options.Append();
                    // Keeps only rows whose PS_PSPID starts with K, so rows with an empty PS_PSPID
                    // are left out.
                    options.SetValue("TEXT", "PS_PSPID LIKE 'K%'");


                    rfcFunction.Invoke(rfcDestination);//Execute the BAPI function (this will cause processing inside the SAP system) 

                    IRfcTable data = rfcFunction.GetTable("DATA");//Get result data out of the BAPI.                        

                    //set initial value for each number of rows ODATA for progresbar logic
                    int odataCount = data.Count;
                    // Example: pbSections 50 and 200 rows give 0.25 per row. An empty result gives
                    // 0, which avoids a division by zero.
                    decimal odataIncrementSize = odataCount > 0 ? pbSections / (decimal)odataCount : 0;
                    decimal pbIncrement = odataIncrementSize;

                    foreach (IRfcStructure row in data)
                    {
                        string dataBuffer = row.GetValue("WA").ToString();//put each row in a string, so that we can split it based on the DELIMITER at the end
                        // A line with fewer than 21 pieces throws. It is rethrown as a download
                        // error, and the old ACDOCA.json stays.
                        string[] dataValues = dataBuffer.Split('#');//split each row by the DELIMITER set when calling SAP RFC_READ_TABLE function, we set it here to "#"

                        DataRow dr = dt.NewRow();
                        // Trim strips the fixed-width padding that RFC_READ_TABLE puts on each
                        // field.
                        dr["RBUKRS"] = dataValues[0].ToString().Trim();
                        dr["GJAHR"] = dataValues[1].ToString().Trim();
                        dr["BELNR"] = dataValues[2].ToString().Trim();
                        dr["DOCLN"] = dataValues[3].ToString().Trim();
                        dr["PS_PSPID"] = dataValues[4].ToString().Trim();
                        dr["RACCT"] = dataValues[5].ToString().Trim();
                        dr["PRCTR"] = dataValues[6].ToString().Trim();
                        dr["RBUSA"] = dataValues[7].ToString().Trim();
                        dr["TSL"] = dataValues[8].ToString().Trim();
                        dr["SGTXT"] = dataValues[9].ToString().Trim();
                        dr["USNAM"] = dataValues[10].ToString().Trim();
                        dr["ACCAS"] = dataValues[11].ToString().Trim();
                        dr["PS_POSID"] = dataValues[12].ToString().Trim();
                        dr["BTTYPE"] = dataValues[13].ToString().Trim();
                        dr["MAT_KDAUF"] = dataValues[14].ToString().Trim();
                        dr["MAT_KDPOS"] = dataValues[15].ToString().Trim();
                        dr["BUDAT"] = dataValues[16].ToString().Trim();
                        dr["BLDAT"] = dataValues[17].ToString().Trim();
                        dr["BLART"] = dataValues[18].ToString().Trim();
                        dr["MATNR"] = dataValues[19].ToString().Trim();
                        dr["AUFNR"] = dataValues[20].ToString().Trim();

                        dt.Rows.Add(dr);

                        rowCount++;

                        //update progress bar
                        bw.ReportProgress(Convert.ToInt32(pbIncrement));
                        // The reported value is a running total, so the last row reports
                        // pbSections.
                        pbIncrement = pbIncrement + odataIncrementSize;
                    }//foreach end
                    // Overwrites ACDOCA.json, and only once every row has been parsed.
                    json.serialize(dt, "ACDOCA");

                }//destination end
            }//try end
            catch (Exception ex)
            {
                throw new Exception("Download error: " + ex.Message);
            }
        }//function end

    }//class end
}
