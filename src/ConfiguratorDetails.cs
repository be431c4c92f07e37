/*
 * Builds configurator characteristic exports from SAP classification tables through RFC_READ_TABLE
 * and writes them as JSON. LoadDetails runs LoadClass for classes 508 and 510; each run chains
 * LoadKSML (class entries from KSML), LoadCABNfromFile (adds ATNAM from CABN) and
 * LoadCABNTfromFile (adds ATBEZ from CABNT and serializes). LoadDetails then reads both files back
 * from the configured directory, merges them, and LoadCharacteristicValues queries CAWN per
 * characteristic and CAWNT per value, writing KMAT_CHARACTERISTICS. Every lookup is a separate RFC
 * round trip per row, and the shared rfcDestination field is reassigned before each one.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SAP_NET_App
{
    class ConfiguratorDetails : SAPConnectorInterface
    {
        /// <summary>
        /// Static, so all instances share it; it is the same NAME setting used for destinationName
        /// and for the Json writer.
        /// </summary>
        public static string env = ConfigurationManager.AppSettings["NAME"];
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        /// <summary>
        /// The RFC destination and the output folder name both come from the same NAME setting.
        /// </summary>
        private string destinationName = ConfigurationManager.AppSettings["NAME"];
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Output folder with a trailing backslash; LoadDetails appends file names to it directly.
        /// </summary>
        public string path = ConfigurationManager.AppSettings["DIRECTORY"] + "\\" + env + "\\";
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public ConfiguratorDetails(BackgroundWorker worker)
        {
            bw = worker;
        }

        // Escapes a value for use inside a quoted literal of an RFC_READ_TABLE option
        private static string EscapeLiteral(string value)
        {
            // Doubling quotes keeps a value inside its quoted literal; for example, A'B becomes
            // A''B, and null becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Order matters: both LoadClass calls must finish writing their files before the files are
        /// read back a few lines later.
        /// </summary>
        public void LoadDetails(CustomProgressBar pb, int pbSections)
        {
            DataTable dtMerged = new DataTable();

            // load data from current configurator data
            LoadClass(pb, pbSections, "508", "KSML_508");
            LoadClass(pb, pbSections, "510", "KSML_510");
            // The read assumes the Json writer stores each file as path plus name plus .json; the
            // names must match those passed to LoadClass.
            DataTable ksml508 = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + "KSML_508.json"));
            DataTable ksml510 = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + "KSML_510.json"));

            // merge it
            dtMerged.Merge(ksml508);
            dtMerged.Merge(ksml510);

            // The returned table is not needed here because LoadCharacteristicValues already
            // serializes it.
            DataTable dt = LoadCharacteristicValues(dtMerged);
        }

        // Loads Characteristic values (GET&LOAD: CAWN, CAWNT)
        private DataTable LoadCharacteristicValues(DataTable dtMerged)
        {
            DataTable dt = new DataTable();
            DataTable cawnt = new DataTable();
            int count = 0;
            string materialType = "";
            dt.Clear();
            // ATWTB is declared on dt but never filled; only cawnt receives it in the second pass.
            dt.Columns.Add("ATINN"); // 0
            dt.Columns.Add("ATZHL"); // 1
            dt.Columns.Add("ATWRT"); // 2
            dt.Columns.Add("ATWTB"); // 3

            cawnt.Columns.Add("ATINN"); // 0
            cawnt.Columns.Add("ATZHL"); // 1
            cawnt.Columns.Add("ATWRT"); // 2
            cawnt.Columns.Add("ATWTB"); // 3

            foreach (DataRow dr in dtMerged.Rows) // search through merged
            {
                // IMERK from KSML is used as the ATINN key in CAWN, so a characteristic listed in
                // both classes is queried twice and its values are added twice.
                materialType = dr["IMERK"].ToString();
                try
                {
                    ///
                    /// CAWN -
                    /// "ATINN", "ATZHL", "ATWRT"
                    ///
                    rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                    if (rfcDestination != null)
                    {
                        RfcRepository repo = rfcDestination.Repository;
                        IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                        iRfcFunction.SetValue("QUERY_TABLE", "CAWN");
                        iRfcFunction.SetValue("DELIMITER", ";");
                        iRfcFunction.SetValue("NO_DATA", "");
                        IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATINN");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATZHL");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATWRT");

                        IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                        options.Append();
                        // One OPTIONS line holds the whole WHERE clause, with the key escaped into
                        // a quoted literal.
                        options.SetValue("TEXT", "ATINN EQ '" + EscapeLiteral(materialType) + "'");

                        iRfcFunction.Invoke(rfcDestination);

                        IRfcTable data = iRfcFunction.GetTable("DATA");
                        foreach (IRfcStructure tmp in data)
                        {
                            string str = tmp.GetValue("WA").ToString();
                            string[] result = str.Split(new char[] { ';' });

                            DataRow row = dt.NewRow();
                            // Indices follow the FIELDS order requested above: ATINN, ATZHL,
                            // ATWRT.
                            row["ATINN"] = result[0].ToString().Trim();      // Char Num Int key
                            row["ATZHL"] = result[1].ToString().Trim();  // Char Value; Counter

                            row["ATWRT"] = result[2].ToString().Trim();  // Char Value
                            dt.Rows.Add(row);

                            count++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a short WA that fails the index lookups, stops the
                    // whole export with a wrapped Exception.
                    throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
                }
            }

            // CAWNT TABLE
            foreach (DataRow dr in dt.Rows) // Load Characteristic options
            {
                // CAWNT is keyed by both the characteristic and the value counter, so both go into
                // the filter.
                materialType = dr["ATINN"].ToString();
                string atzhl = dr["ATZHL"].ToString();

                DataRow row = cawnt.NewRow();
                row["ATINN"] = dr["ATINN"].ToString();
                row["ATZHL"] = dr["ATZHL"].ToString();
                row["ATWRT"] = dr["ATWRT"].ToString();

                try
                {
                    ///
                    /// CAWNT -
                    /// "ATWTB"
                    ///
                    rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                    if (rfcDestination != null)
                    {
                        RfcRepository repo = rfcDestination.Repository;
                        IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                        iRfcFunction.SetValue("QUERY_TABLE", "CAWNT");
                        iRfcFunction.SetValue("DELIMITER", ";");
                        iRfcFunction.SetValue("NO_DATA", "");
                        IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATWTB");

                        IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                        options.Append();
                        options.SetValue("TEXT", "ATINN EQ '" + EscapeLiteral(materialType) + "' AND ATZHL EQ '" + EscapeLiteral(atzhl) + "'");

                        iRfcFunction.Invoke(rfcDestination);
                        IRfcTable data = iRfcFunction.GetTable("DATA");
                        foreach (IRfcStructure tmp in data)
                        {
                            string str = tmp.GetValue("WA").ToString();
                            string[] result = str.Split(new char[] { ';' });

                            // With several matching CAWNT rows, the last text overwrites the
                            // earlier ones. With none, ATWTB stays unset, but the row is still
                            // added below.
                            row["ATWTB"] = result[0].ToString().Trim();
                            count++;
                        }

                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
                }

                cawnt.Rows.Add(row);
            }
            // Serialize
            json.serialize(cawnt, "KMAT_CHARACTERISTICS");

            return cawnt;
        }


        // Load detail info (CABN, CABNT)
        public void LoadClass(CustomProgressBar pb, int pbSections, string classNo, string filename)
        {
            // MATERIAL -> KSML
            // KSML -> CABN(CLINT)
            // CABN.ATNAM -> CABNT
            DataTable ksmlTable = LoadKSML(pb, pbSections, classNo);
            // The KSML table is replaced by the new table LoadCABNfromFile returns, which carries
            // ATNAM, so the next step can copy it.
            ksmlTable = LoadCABNfromFile(pb, pbSections, ksmlTable);
            // This last step writes the class data to filename, which LoadDetails reads back.
            LoadCABNTfromFile(pb, pbSections, ksmlTable, filename);
        }

        // Loads (KSML) 
        public DataTable LoadKSML(CustomProgressBar pb, int pbSections, string className)
        {

            // Columns match the three FIELDS requested below, in that order, so result indices 0
            // to 2 line up.
            DataTable dt = new DataTable();
            // numbers
            int count = 0;
            dt.Clear();
            dt.Columns.Add("CLINT"); // dt_afpo = 0;
            dt.Columns.Add("POSNR"); // dt_afpo = 1;
            dt.Columns.Add("IMERK"); // dt_afpo = 2;

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                    iRfcFunction.SetValue("QUERY_TABLE", "KSML");
                    iRfcFunction.SetValue("DELIMITER", ";");
                    iRfcFunction.SetValue("NO_DATA", "");
                    IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "CLINT"); // KLASSE
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSNR"); // internal counter
                    fields.Append();
                    fields.SetValue("FIELDNAME", "IMERK"); // MERKMAL
                    
                    IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                    options.Append();
                    // The class number is matched against CLINT as a literal string, e.g. "508".
                    options.SetValue("TEXT", "CLINT EQ '" + EscapeLiteral(className) + "'");

                    iRfcFunction.Invoke(rfcDestination);
                    
                    IRfcTable data = iRfcFunction.GetTable("DATA");
                    // Progress Bar Setup
                    int rowCount = data.Count;
                    // Spreads pbSections over the returned rows. For example, 20 sections and 8
                    // rows give 2.5 per row, reported as 2, 5, 8, 10 and so on up to 20, with
                    // halves rounded to even. With no rows the loop does not report at all.
                    decimal sectionsPerRow = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                    decimal rowIncrAccum = sectionsPerRow;
                    foreach (IRfcStructure tmp in data)
                    {
                        string str = tmp.GetValue("WA").ToString();
                        string[] result = str.Split(new char[] { ';' });

                        DataRow row = dt.NewRow();
                        row["CLINT"] = result[0].ToString().Trim();      // KLASSE           - CLASS NAME
                        row["POSNR"] = result[1].ToString().Trim();      // POSITION         - INNER COUNTER.
                        row["IMERK"] = result[2].ToString().Trim();      // MERKMAL          - SAP CODED NAME
                        dt.Rows.Add(row);
                        count++;
                        bw.ReportProgress(Convert.ToInt32(rowIncrAccum));
                        rowIncrAccum += sectionsPerRow;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
            }

            return dt;
        }

        // Loads CABN (RFC_READ_TABLE)
        public DataTable LoadCABNfromFile(CustomProgressBar pb, int pbSections, DataTable dataTable)
        {
            // Returns a new table with one row per input row, copying CLINT, POSNR and IMERK and
            // adding ATNAM; ATBEZ is declared but left empty.
            DataTable dt = new DataTable();
            // numbers
            int count = 0;
            dt.Clear();
            dt.Columns.Add("CLINT");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("IMERK");
            dt.Columns.Add("ATNAM");
            dt.Columns.Add("ATBEZ");

            // This is the caller's table, not a copy, so the added columns change it too; passing
            // the same table a second time would throw DuplicateNameException.
            DataTable dtInner = dataTable;
            dtInner.Columns.Add("ATNAM");
            dtInner.Columns.Add("ATBEZ");
            string materialType = "";
            // CABN (GET)
            foreach (DataRow dr in dtInner.Rows) // SEARCH THROUGH MERGED FOR VALUES
            {
                // The row is created before the query and added even when CABN returns nothing, so
                // input and output row counts always match when no exception occurs.
                DataRow row = dt.NewRow();
                materialType = dr["IMERK"].ToString();
                row["CLINT"] = dr["CLINT"].ToString();  // CLASSTYPE - e.g., 001 - TEXTNICKNAME
                row["POSNR"] = dr["POSNR"].ToString();  // INTERNAL COUNTER
                row["IMERK"] = materialType;
                try
                {
                    rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                    if (rfcDestination != null)
                    {
                        RfcRepository repo = rfcDestination.Repository;
                        IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                        iRfcFunction.SetValue("QUERY_TABLE", "CABN");
                        iRfcFunction.SetValue("DELIMITER", ";");
                        iRfcFunction.SetValue("NO_DATA", "");
                        IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATINN");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATNAM");

                        IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                        options.Append();
                        // IMERK is looked up as ATINN, the internal characteristic number.
                        options.SetValue("TEXT", "ATINN EQ '" + EscapeLiteral(materialType) + "'");

                        iRfcFunction.Invoke(rfcDestination);
                        IRfcTable data = iRfcFunction.GetTable("DATA");
                        // Progress Bar Setup
                        int rowCount = data.Count;
                        // Progress is recomputed for each input row, so the bar climbs to
                        // pbSections once per characteristic rather than once overall.
                        decimal sectionsPerRow = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                        decimal rowIncrAccum = sectionsPerRow;
                        foreach (IRfcStructure tmp in data)
                        {
                            string str = tmp.GetValue("WA").ToString();
                            string[] result = str.Split(new char[] { ';' });
                            // Index 1 because FIELDS asks for ATINN then ATNAM; with several
                            // matches, the last ATNAM wins.
                            row["ATNAM"] = result[1].ToString().Trim();  // Char name INTERNAL
                            count++;
                            bw.ReportProgress(Convert.ToInt32(rowIncrAccum));
                            rowIncrAccum += sectionsPerRow;
                        }
                        dt.Rows.Add(row);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
                }
            }
            return dt;
        }

        // Loads CABNT descriptions (GET) (RFC_READ_TABLE)
        public void LoadCABNTfromFile(CustomProgressBar pb, int pbSections, DataTable dataTable, string filename)
        {
            // Mirrors LoadCABNfromFile but fills ATBEZ from CABNT and serializes the result
            // instead of returning it.
            DataTable dt = new DataTable();
            // numbers
            int count = 0;
            dt.Clear();
            dt.Columns.Add("CLINT");
            dt.Columns.Add("POSNR");
            dt.Columns.Add("IMERK");
            dt.Columns.Add("ATNAM");
            dt.Columns.Add("ATBEZ");

            DataTable dtInner = dataTable;
            string materialType = "";
            foreach (DataRow dr in dtInner.Rows) // Load Characteristic options
            {
                DataRow row = dt.NewRow();
                materialType = dr["IMERK"].ToString();
                row["CLINT"] = dr["CLINT"].ToString();  // CLASSTYPE - e.g., 001 - TEXTNICKNAME
                row["POSNR"] = dr["POSNR"].ToString();  // INTERNAL COUNTER
                // ATNAM is copied from the input, so this method expects the table produced by
                // LoadCABNfromFile; a plain KSML table has no ATNAM column, and this line would
                // throw.
                row["ATNAM"] = dr["ATNAM"].ToString();  // MATERIAL CODE
                row["IMERK"] = materialType;
                try
                {
                    rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                    if (rfcDestination != null)
                    {
                        RfcRepository repo = rfcDestination.Repository;
                        IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                        iRfcFunction.SetValue("QUERY_TABLE", "CABNT");
                        iRfcFunction.SetValue("DELIMITER", ";");
                        iRfcFunction.SetValue("NO_DATA", "");
                        IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATINN");
                        fields.Append();
                        fields.SetValue("FIELDNAME", "ATBEZ");

                        IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                        options.Append();
                        options.SetValue("TEXT", "ATINN EQ '" + EscapeLiteral(materialType) + "'");

                        iRfcFunction.Invoke(rfcDestination);
                        IRfcTable data = iRfcFunction.GetTable("DATA");
                        // Progress Bar Setup
                        int rowCount = data.Count;
                        decimal sectionsPerRow = rowCount > 0 ? (decimal)pbSections / rowCount : 0;
                        decimal rowIncrAccum = sectionsPerRow;
                        foreach (IRfcStructure tmp in data)
                        {
                            string str = tmp.GetValue("WA").ToString();
                            string[] result = str.Split(new char[] { ';' });

                            // Index 1 because FIELDS asks for ATINN then ATBEZ; if CABNT returns
                            // several rows for the characteristic, the last description wins.
                            row["ATBEZ"] = result[1].ToString().Trim();  // Character full descriptive name
                            count++;
                            bw.ReportProgress(Convert.ToInt32(rowIncrAccum));
                            rowIncrAccum += sectionsPerRow;
                        }
                        // Added even when no description is found, leaving ATBEZ unset for that
                        // characteristic.
                        dt.Rows.Add(row);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
                }
            }
            // The file name comes from the caller; LoadDetails uses KSML_508 and KSML_510 and
            // later reads those files back.
            json.serialize(dt, filename);
        }
    }
}
