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
    /// Downloads account texts from SKAT through RFC_READ_TABLE and writes them to SKAT.json in
    /// this machine's own directory.
    /// </summary>
    class AccountDescriptionsSKAT : SAPConnectorInterface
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

        public AccountDescriptionsSKAT(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Rebuilds the whole table on each call. pbSections is the total progress spread over all
        /// rows. Any failure is rethrown as a plain Exception that carries only "Download error: "
        /// and the original message.
        /// </summary>
        public void loadDescriptions(CustomProgressBar pb, int pbSections)
        {
            int rowCount = 0;

            //clear datatable before every download
            dt.Reset();

            //create columns
            dt.Columns.Add("SAKNR");
            // Reset also drops the columns, so both columns are added again on every call. Without
            // Reset, a second call would throw on the duplicate column names.
            dt.Columns.Add("TXT20");

            try
            {
                // If no destination object comes back, the method returns without an error and
                // leaves the previous file in place.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);//Get a reference to the remote destination, see SAP.Middleware.Connector.RfcDestinationManager documentation for details
                if (rfcDestination != null)
                {
                    RfcRepository rfcRep = rfcDestination.Repository;//Get repository object from the destination object, the repository object enables you to retrieve metadata that describes the functions implemented in R/3

                    IRfcFunction rfcFunction = rfcRep.CreateFunction("RFC_READ_TABLE");//Prepare function RFC_READ_TABLE
                    rfcFunction.SetValue("QUERY_TABLE", "SKAT");//provide any import values that the function requires. To accomplish this, call the SetValue method of the IRfcFunction instance
                    rfcFunction.SetValue("DELIMITER", ";");//set column delimiter to semicolon to clearly separate columns when transfering data
                    rfcFunction.SetValue("NO_DATA", "");

                    //set fields to load from SKAT
                    IRfcTable fields = rfcFunction.GetTable("FIELDS");
                    // FIELDS order fixes the piece order inside each WA line: SAKNR is piece 0 and
                    // TXT20 is piece 1.
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SAKNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "TXT20");

                    //use options to filter results to use less memory and transfer data faster
                    IRfcTable options = rfcFunction.GetTable("OPTIONS");
                    // Each OPTIONS row is one line of the WHERE text, and the lines are joined as
                    // written. Every line but the last must end with " AND ".
                    options.Append();//add a new table row
                    options.SetValue("TEXT", "SPRAS EQ 'EN' AND ");//put the condition text into the text field
                    options.Append();//again adding a table row
                    options.SetValue("TEXT", "KTOPL EQ 'VMS1'");//no AND here!

                    rfcFunction.Invoke(rfcDestination);//Execute the BAPI function (this will cause processing inside the SAP system) 

                    IRfcTable data = rfcFunction.GetTable("DATA");//Get result data out of the BAPI.                      

                    //set initial value for each number of rows ODATA for progresbar logic
                    int odataCount = data.Count;
                    // Example: pbSections 100 and 400 rows give 0.25 per row. An empty result
                    // gives 0, which avoids a division by zero.
                    decimal odataIncrementSize = odataCount > 0 ? pbSections / (decimal)odataCount : 0;
                    decimal pbIncrement = odataIncrementSize;

                    foreach (IRfcStructure row in data)
                    {
                        string dataBuffer = row.GetValue("WA").ToString();//put each row in a string, so that we can split it based on the DELIMITER at the end

                        // Values must not contain ';'. If one does, the text is cut at that point.
                        // A line with fewer than two pieces throws, and the error surfaces as a
                        // download error.
                        string[] dataValues = dataBuffer.Split(';'); //split each row by the DELIMITER set when calling SAP RFC_READ_TABLE function, we set it here to ";"
                        DataRow dr = dt.NewRow();
                        // Trim strips the fixed-width padding that RFC_READ_TABLE puts on each
                        // field.
                        dr["SAKNR"] = dataValues[0].ToString().Trim();
                        dr["TXT20"] = dataValues[1].ToString().Trim();

                        dt.Rows.Add(dr);
                        rowCount++;

                        //update progress bar
                        bw.ReportProgress(Convert.ToInt32(pbIncrement));
                        // The reported value is a running total, not a step, so the last row
                        // reports pbSections.
                        pbIncrement = pbIncrement + odataIncrementSize;
                    }//foreach end

                    // Overwrites SKAT.json, and only after every row has been parsed.
                    json.serialize(dt, "SKAT");
                }//destination end
            }//try end
            catch (Exception ex)
            {
                throw new Exception("Download error: " + ex.Message);
            }
        }//function end
    }//class end
}
