using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Data;

// Using statements for SAP dll's
using SAP.Middleware.Connector;

using System.Configuration;

using System.ComponentModel;
using SAP_NET_App.DatabaseDownloads;
using Newtonsoft.Json;

namespace SAP_NET_App
{
    /// <summary>
    /// Builds the shipping table, attaches each material's MRP document number for plants 5451,
    /// 545V and 245V, fills stock columns from MDTB, and hands the tables to json.serialize.
    /// </summary>
    class MRPDataShipItems : SAPConnectorInterface
    {
        /// <summary>
        /// The same NAME setting names the RFC destination, the Json instance and the folder under
        /// DIRECTORY.
        /// </summary>
        public static string env = ConfigurationManager.AppSettings["NAME"];
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        string destinationName = ConfigurationManager.AppSettings["NAME"];

        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);

        /// <summary>
        /// getData reads MRPShippingData.json and MDTB_Ind.json from this folder, so it must be
        /// where json.serialize writes them.
        /// </summary>
        public string path = ConfigurationManager.AppSettings["DIRECTORY"] + @"\" + env + @"\";

        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        // =======  Constructor - BackgroundWorker Setter
        public MRPDataShipItems(BackgroundWorker worker)
        {
            // Every read method calls bw.ReportProgress, which throws unless the worker has
            // WorkerReportsProgress set.
            bw = worker;
        }

        // Escape single quotes for use inside a query literal
        private static string escapeLiteral(string value)
        {
            // Doubling quotes keeps a value from closing the literal in an OPTIONS line, e.g. O'B
            // becomes O''B; null becomes an empty literal.
            return value == null ? "" : value.Replace("'", "''");
        }

        // ========  Main function
        public void getData(CustomProgressBar pb, int pbSections)
        {
            
            // Must run first: it writes MRPShippingData.json and, through readAllMDTB_Individual,
            // MDTB_Ind.json, both read back below.
            prepareShippingDataTable(pb, pbSections);

            // Deserialize shipping data from json file into data table
            DataTable ShipDataTable = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + "MRPShippingData.json"));

            int numberOfRows = ShipDataTable.Rows.Count;
            // Progress per row, e.g. 100 sections over 40 rows gives 2.5, reported as 2, 5, 8 ...
            // 100 after Convert.ToInt32 rounds to even. With no rows d is 0 and the loop never
            // runs.
            decimal d = numberOfRows > 0 ? pbSections / (decimal)numberOfRows : 0; // Give percentage per row for pb

            decimal pbPos = d;

            foreach (DataRow row in ShipDataTable.Rows)
            {
                // Different calls depending on if a "Special Stock" exists.
                if (row["SBDKZ"].ToString().Equals("2"))
                {
                    // ========  MDTB - Read Plant - reserved Plant Stock for Collective MRP No.  ========
                    // Filter for DELKZ = ""WB""

                    // Read plant stock for Plant - 5451
                    string x = readMDTB_Collective(row["MRP_Table5451"].ToString(), "5451", pbSections);
                    // Gets the quantity of the last WB row for that MRP number, or "" when none
                    // matches. Each call reports its own 0 to pbSections progress, so the bar
                    // restarts inside a row.
                    row["Plant_Stock5451"] = x;

                    // Read plant stock for Plant - 545V
                    string y = readMDTB_Collective(row["MRP_Table545V"].ToString(), "545V", pbSections);
                    row["Plant_Stock545V"] = y;

                    // Read plant stock for Plant - 245V
                    string z = readMDTB_Collective(row["MRP_Table245V"].ToString(), "245V", pbSections);
                    row["Plant_Stock245V"] = z;
                }
                else if (row["SBDKZ"].ToString().Equals("1"))
                {
                    // Each call rereads MDTB_Ind.json, so a row costs three file reads. Rows whose
                    // SBDKZ is neither "1" nor "2" keep all stock columns empty.
                    row["SO_Stock5451"] = readIndividualStock(row["MRP_Table5451"].ToString(), row["VBELN"].ToString(), row["POSNR"].ToString());
                    row["SO_Stock545V"] = readIndividualStock(row["MRP_Table545V"].ToString(), row["VBELN"].ToString(), row["POSNR"].ToString());
                    row["SO_Stock245V"] = readIndividualStock(row["MRP_Table245V"].ToString(), row["VBELN"].ToString(), row["POSNR"].ToString());
                }

                // pbPos starts at d, so the last row reports the full pbSections.
                bw.ReportProgress(Convert.ToInt32(pbPos));
                pbPos += d;
            }

            // After reading all material data for chosen plants for the current part number, 
            //      serialize as json file.
            json.serialize(ShipDataTable, "MRPShippingData");
        }

        /// <summary>
        /// Returns MNG01 of the last cached MDTB row whose DTNUM and PLANR both match, or "" when
        /// none does.
        /// </summary>
        private object readIndividualStock(string mrp_no, string so, string soItem)
        {
            string data = "";
           
            DataTable IndMDTB_Table = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + "MDTB_Ind.json"));

            // Built by plain concatenation, e.g. so "0498123456" and item "000010" give
            // "04981234560000100000". It must equal PLANR exactly, with no trimming or padding.
            string plant_col_soNo = so + "0" + soItem + "0000";

            foreach (DataRow dr in IndMDTB_Table.Rows)
            {
                if (dr["DTNUM"].ToString().Equals(mrp_no) && dr["PLANR"].ToString().Equals(plant_col_soNo))
                {
                    data = dr["MNG01"].ToString();
                }
            }

            return data;
        }

        // ========  Prepare a DataTable with all MRP Numbers for the material part number for the chosen plants
        public void prepareShippingDataTable(CustomProgressBar pb, int pbSections)
        {
            // ========  Grab shipping data and import into data table  ========
            DataTable shippingDataTable = new DataTable();
            DataTable MDKP_Table5451 = new DataTable();
            DataTable MDKP_Table545V = new DataTable();
            DataTable MDKP_Table245V = new DataTable();

            PartRequest pr = new PartRequest(bw);
            // The rows from PartRequest must hold MATNR, SBDKZ, VBELN and POSNR, which are read
            // later.
            shippingDataTable = pr.GetPartRequestAll(pb, destinationName, pbSections);

            // Add columns for MRP_Numbers filled in while executing other classes
            shippingDataTable.Columns.Add("MRP_Table5451");
            shippingDataTable.Columns.Add("MRP_Table545V");
            shippingDataTable.Columns.Add("MRP_Table245V");
            shippingDataTable.Columns.Add("Plant_Stock5451");
            shippingDataTable.Columns.Add("SO_Stock5451");
            shippingDataTable.Columns.Add("Plant_Stock545V");
            shippingDataTable.Columns.Add("SO_Stock545V");
            shippingDataTable.Columns.Add("Plant_Stock245V");
            shippingDataTable.Columns.Add("SO_Stock245V");

            // =======  MDKP - Read All Materials MRP Document Header and add data to a data table  ========
            MDKP_Table5451 = readAllMDKP("5451", pbSections);
            MDKP_Table545V = readAllMDKP("545V", pbSections);
            MDKP_Table245V = readAllMDKP("245V", pbSections);

            // The return value is not used. The call is needed for writing MDTB_Ind.json before
            // getData runs readIndividualStock.
            readAllMDTB_Individual(pbSections);

            // Compares every shipping row with every MDKP row of each plant. If several rows
            // match, the last one wins. Without a match the column stays DBNull, and getData then
            // queries with an empty DTNUM.
            foreach (DataRow row in shippingDataTable.Rows)
            {
                string materialNo = row["MATNR"].ToString();
                foreach (DataRow MDKP_Row5451 in MDKP_Table5451.Rows)
                {
                    // string.Equals(object) is true only for a string with the same value. MDKP
                    // values are trimmed, but materialNo is not, so padding on the shipping side
                    // prevents a match.
                    if (materialNo.Equals(MDKP_Row5451["MATNR"]))
                    {
                        row["MRP_Table5451"] = MDKP_Row5451["DTNUM"];
                    }
                }

                foreach (DataRow MDKP_Row545V in MDKP_Table545V.Rows)
                {
                    if (materialNo.Equals(MDKP_Row545V["MATNR"]))
                    {
                        row["MRP_Table545V"] = MDKP_Row545V["DTNUM"];
                    }
                }

                foreach (DataRow MDKP_Row245V in MDKP_Table245V.Rows)
                {
                    if (materialNo.Equals(MDKP_Row245V["MATNR"]))
                    {
                        row["MRP_Table245V"] = MDKP_Row245V["DTNUM"];
                    }
                }
            }

            json.serialize(shippingDataTable, "MRPShippingData");
        }

        // ========  Read all material MRP Document headers  ========
        public DataTable readAllMDKP(string plant, int pbSections)
        {
            // This local table shadows the class field, so each call returns a new table.
            DataTable dt = new DataTable();

            dt.Clear();
            dt.Columns.Add("MATNR");    // Columns to fill
            dt.Columns.Add("PLWRK");    // For checking correct plant
            dt.Columns.Add("DTNUM");    // Return value MRP Document number

            try
            {
                // Grab destination parameters from App.Config for connection
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    // Create function 
                    IRfcFunction bapiQuery = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    // Set Query Parameters
                    bapiQuery.SetValue("QUERY_TABLE", "MDKP");     // Query table
                    // Values are split on '|', so a field containing '|' would shift the following
                    // columns.
                    bapiQuery.SetValue("DELIMITER", "|");           // Use | for parsing data inside string
                    bapiQuery.SetValue("NO_DATA", "");

                    // Select fields for what to get from the query
                    IRfcTable fields_in = bapiQuery.GetTable("FIELDS");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "MATNR");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "PLWRK");
                    fields_in.Append();
                    // The field order here sets the split indices 0, 1 and 2 read below.
                    fields_in.SetValue("FIELDNAME", "DTNUM");

                    // Add Plant Search Options
                    IRfcTable options_in = bapiQuery.GetTable("OPTIONS");
                    options_in.Append();
                    options_in.SetValue("TEXT", "PLWRK EQ '" + escapeLiteral(plant) + "'");


                    bapiQuery.Invoke(rfcDestination);

                    IRfcTable results = bapiQuery.GetTable("DATA");
                    int rowCount = results.Count;

                    // Same per-row progress step as in getData, restarting from d for this table.
                    decimal d = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                    decimal dd = d;

                    foreach (IRfcStructure row in results)
                    {
                        var values = row.GetValue("WA");
                        string value = values.ToString();

                        // Data structure is split by a delimiter
                        string[] customerData = value.Split('|');
                        DataRow dr2 = dt.NewRow();

                        dr2["MATNR"] = customerData[0].ToString().Trim();      // Material No
                        dr2["PLWRK"] = customerData[1].ToString().Trim();      // Plant No
                        dr2["DTNUM"] = customerData[2].ToString().Trim();           // MRP No

                        dt.Rows.Add(dr2);

                        bw.ReportProgress(Convert.ToInt32(dd), "Loading");
                        dd += d;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Read MDKP error: " + ex.Message);
            }
            return dt;
        }

        public string readAllMDTB_Collective(string mrp_no, string plant, int pbSections)
        {
            string result = "";

            DataTable table = new DataTable();

            table.Clear();
            table.Columns.Add("DTNUM");    // MRP No
            table.Columns.Add("DELKZ");    // MRP Activity
            table.Columns.Add("MNG01");    // Quantity of material needed from MRP
            table.Columns.Add("WRK01");    // Plant No

            try
            {
                // Grab destination parameters from App.Config for connection
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    IRfcFunction readTable = rfcDestination.Repository.CreateFunction("RFC_READ_TABLE");

                    readTable.SetValue("QUERY_TABLE", "MDTB");
                    readTable.SetValue("DELIMITER", "|");
                    readTable.SetValue("NO_DATA", "");

                    IRfcTable fields = readTable.GetTable("FIELDS");
                    foreach (string fieldName in new string[] { "DTNUM", "DELKZ", "MNG01" })
                    {
                        fields.Append();
                        fields.SetValue("FIELDNAME", fieldName);
                    }

                    IRfcTable options = readTable.GetTable("OPTIONS");
                    options.Append();
                    // RFC_READ_TABLE joins the OPTIONS lines into one WHERE clause, so the
                    // trailing " AND " is needed to link it to the next line.
                    options.SetValue("TEXT", "DTNUM EQ '" + escapeLiteral(mrp_no) + "' AND ");
                    options.Append();
                    options.SetValue("TEXT", "DELKZ EQ 'WB'");

                    readTable.Invoke(rfcDestination);

                    // Any failure, including an empty split, is swallowed below and returns "" or
                    // the last quantity read.
                    IRfcTable data = readTable.GetTable("DATA");
                    decimal step = data.Count > 0 ? (decimal)pbSections / data.Count : 0;
                    decimal progress = step;

                    foreach (IRfcStructure entry in data)
                    {
                        string[] parts = entry.GetValue("WA").ToString().Split('|');

                        DataRow newRow = table.NewRow();
                        newRow["DTNUM"] = parts[0].Trim();
                        newRow["DELKZ"] = parts[1].Trim();
                        newRow["MNG01"] = parts[2].Trim();
                        table.Rows.Add(newRow);

                        // Only the last returned row's quantity is kept. The table is filled but
                        // not returned.
                        result = parts[2].Trim();

                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }
                }
            }
            catch (Exception)
            {

            }

            return result;
        }

        /// <summary>
        /// Returns MNG01 of the last WB row for the MRP number, or "" if there is none or the
        /// destination is null. Failures are rethrown with only the message.
        /// </summary>
        public string readMDTB_Collective(string mrp_no, string plant, int pbSections)
        {
            string data = "";

            DataTable dt = new DataTable();

            dt.Clear();
            dt.Columns.Add("DTNUM");    // Return from next function call to get the material data
            dt.Columns.Add("DELKZ");    // For checking correct MRP Activity
            dt.Columns.Add("MNG01");    // Quantity of material needed from MRP
            dt.Columns.Add("WRK01");    // For filtering plants

            try
            {
                // Grab destination parameters from App.Config for connection
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    // Create function 
                    IRfcFunction bapiQuery = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    // Set Query Parameters
                    bapiQuery.SetValue("QUERY_TABLE", "MDTB");     // Query table
                    bapiQuery.SetValue("DELIMITER", "|");           // Use | for parsing data inside string
                    bapiQuery.SetValue("NO_DATA", "");

                    // Select fields for what to get from the query
                    IRfcTable fields_in = bapiQuery.GetTable("FIELDS");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "DTNUM");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "DELKZ");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "MNG01");

                    // Add MRP No. Search Options
                    IRfcTable options_in = bapiQuery.GetTable("OPTIONS");
                    options_in.Append();
                    // The trailing " AND " joins this OPTIONS line to the DELKZ line below.
                    options_in.SetValue("TEXT", "DTNUM EQ '" + escapeLiteral(mrp_no) + "' AND ");
                    options_in.Append();
                    options_in.SetValue("TEXT", "DELKZ EQ 'WB'");


                    bapiQuery.Invoke(rfcDestination);

                    IRfcTable results = bapiQuery.GetTable("DATA");
                    int rowCount = results.Count;

                    decimal d = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                    decimal dd = d;

                    foreach (IRfcStructure row in results)
                    {
                        var values = row.GetValue("WA");
                        string value = values.ToString();

                        // Data structure is split by a delimiter
                        string[] customerData = value.Split('|');
                        DataRow dr2 = dt.NewRow();

                        dr2["DTNUM"] = customerData[0].ToString().Trim();           // MRP No
                        dr2["DELKZ"] = customerData[1].ToString().Trim();           // MRP Activity
                        dr2["MNG01"] = customerData[2].ToString().Trim();           // Reserved Quantity

                        dt.Rows.Add(dr2);

                        // If several WB rows exist, only the last quantity survives.
                        data = customerData[2].ToString().Trim();

                        bw.ReportProgress(Convert.ToInt32(dd));
                        dd += d;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Read MDTB (collective) error: " + ex.Message);
            }

            return data;
        }

        /// <summary>
        /// Reads all KB rows whose PLANR starts with 0498 and caches them as MDTB_Ind.json for
        /// readIndividualStock.
        /// </summary>
        public DataTable readAllMDTB_Individual(int pbSections)
        {
            DataTable dt = new DataTable();

            dt.Clear();
            dt.Columns.Add("DTNUM");    // Return from next function call to get the material data
            dt.Columns.Add("DELKZ");    // For checking correct MRP Activity
            dt.Columns.Add("MNG01");    // Quantity of material needed from MRP
            dt.Columns.Add("WRK01");    // For filtering plants
            dt.Columns.Add("BAART");
            dt.Columns.Add("PLANR");

            try
            {
                // Grab destination parameters from App.Config for connection
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    // Create function 
                    IRfcFunction bapiQuery = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    // Set Query Parameters
                    bapiQuery.SetValue("QUERY_TABLE", "MDTB");     // Query table
                    bapiQuery.SetValue("DELIMITER", "|");           // Use | for parsing data inside string
                    bapiQuery.SetValue("NO_DATA", "");

                    // Select fields for what to get from the query
                    IRfcTable fields_in = bapiQuery.GetTable("FIELDS");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "DTNUM");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "DELKZ");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "MNG01");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "WRK01");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "BAART");
                    fields_in.Append();
                    // The order here matches the split indices 0 to 5 below.
                    fields_in.SetValue("FIELDNAME", "PLANR");

                    // Add Search Options
                    IRfcTable options_in = bapiQuery.GetTable("OPTIONS");
                    options_in.Append();
                    options_in.SetValue("TEXT", "PLANR LIKE '0498%' AND ");
                    options_in.Append();
                    options_in.SetValue("TEXT", "DELKZ EQ 'KB'");


                    bapiQuery.Invoke(rfcDestination);

                    IRfcTable results = bapiQuery.GetTable("DATA");
                    int rowCount = results.Count;

                    decimal d = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                    decimal dd = d;

                    foreach (IRfcStructure row in results)
                    {
                        var values = row.GetValue("WA");
                        string value = values.ToString();

                        // Data structure is split by a delimiter
                        string[] customerData = value.Split('|');
                        DataRow dr2 = dt.NewRow();

                        dr2["DTNUM"] = customerData[0].ToString().Trim();           // MRP No
                        dr2["DELKZ"] = customerData[1].ToString().Trim();           // MRP Activity
                        dr2["MNG01"] = customerData[2].ToString().Trim();           // Reserved Quantity
                        dr2["WRK01"] = customerData[3].ToString().Trim();           // Plant No
                        dr2["BAART"] = customerData[4].ToString().Trim();
                        dr2["PLANR"] = customerData[5].ToString().Trim();

                        dt.Rows.Add(dr2);

                        bw.ReportProgress(Convert.ToInt32(dd));
                        dd += d;
                    }

                    // Written only when the destination resolves. Otherwise readIndividualStock
                    // reads whatever MDTB_Ind.json already holds.
                    json.serialize(dt, "MDTB_Ind");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Read MDTB (individual) error: " + ex.Message);
            }

            return dt;
        }

        /// <summary>
        /// Returns the quantity of the last matching KB row, or "" on no match or any failure.
        /// </summary>
        public string readMDTB_Individual(string mrp_no, string plant, int pbSections)
        {
            string data = "";

            DataTable dt = new DataTable();

            dt.Clear();
            dt.Columns.Add("DTNUM");    // Return from next function call to get the material data
            dt.Columns.Add("DELKZ");    // For checking correct MRP Activity
            dt.Columns.Add("MNG01");    // Quantity of material needed from MRP
            dt.Columns.Add("WRK01");    // For filtering plants
            dt.Columns.Add("BAART");

            try
            {
                // Grab destination parameters from App.Config for connection
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    // Create function 
                    IRfcFunction bapiQuery = rfcRepository.CreateFunction("RFC_READ_TABLE");

                    // Set Query Parameters
                    bapiQuery.SetValue("QUERY_TABLE", "MDTB");     // Query table
                    bapiQuery.SetValue("DELIMITER", "|");           // Use | for parsing data inside string
                    bapiQuery.SetValue("NO_DATA", "");

                    // Select fields for what to get from the query
                    IRfcTable fields_in = bapiQuery.GetTable("FIELDS");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "DTNUM");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "DELKZ");
                    fields_in.Append();
                    fields_in.SetValue("FIELDNAME", "MNG01");

                    // Add MRP No. Search Options
                    IRfcTable options_in = bapiQuery.GetTable("OPTIONS");
                    options_in.Append();
                    options_in.SetValue("TEXT", "DTNUM EQ '" + escapeLiteral(mrp_no) + "' AND ");
                    options_in.Append();
                    options_in.SetValue("TEXT", "PLANR LIKE '0498%' AND ");
                    options_in.Append();
                    // The plant filter is fixed in the query text as 5451.
                    options_in.SetValue("TEXT", "WRK01 EQ '5451' AND ");
                    options_in.Append();
                    options_in.SetValue("TEXT", "DELKZ EQ 'KB'");


                    bapiQuery.Invoke(rfcDestination);

                    IRfcTable results = bapiQuery.GetTable("DATA");

                    foreach (IRfcStructure row in results)
                    {
                        var values = row.GetValue("WA");
                        string value = values.ToString();

                        // Data structure is split by a delimiter
                        string[] customerData = value.Split('|');

                        data = customerData[2].ToString().Trim();
                    }
                }
            }
            catch (Exception)
            {
               
            }

            return data;
        }

    } // End of Class
}
