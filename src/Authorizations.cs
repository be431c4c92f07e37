/*
 * Pulls role and user data from an SAP system with RFC_READ_TABLE and hands each result table to
 * the Json helper under a fixed name. GetUsersToRoles and GetRolesToTcodes each query one table,
 * keeping only roles whose names contain 0545 or 0245. GetAuthUsers needs an earlier run: it reads
 * AGR_USERS.json back from path, queries USR21 for those users, then calls getUserLongName, which
 * reads USERS.json and queries ADRP for the matching person numbers. Every query splits
 * semicolon-delimited rows into a DataTable field and reports progress through the shared
 * BackgroundWorker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using SAP.Middleware.Connector;

namespace SAP_NET_App
{
    /// <summary>
    /// Each instance keeps one DataTable per query and reuses it, so a second call of the same
    /// method on the same instance replaces the first result.
    /// </summary>
    class Authorizations : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;

        /// <summary>
        /// Every parsing loop calls ReportProgress on this worker, and BackgroundWorker throws
        /// InvalidOperationException there unless WorkerReportsProgress is true.
        /// </summary>
        public System.ComponentModel.BackgroundWorker bw;

        // Get appconfig env setting.
        static public string env = ConfigurationManager.AppSettings.Get("NAME");

        /// <summary>
        /// Built from the same NAME setting as env; the methods pass it names such as AGR_USERS and
        /// USERS, and GetAuthUsers and getUserLongName read files with those names plus .json from
        /// path.
        /// </summary>
        Json json = new Json(ConfigurationManager.AppSettings.Get("NAME"));
        /// <summary>
        /// dt holds AGR_USERS rows, dt2 AGR_1251 rows, dtU USR21 rows and dtLU ADRP rows; each is
        /// rebuilt at the start of its method.
        /// </summary>
        DataTable dt = new DataTable();
        DataTable dt2 = new DataTable();
        DataTable dtU = new DataTable();
        DataTable dtLU = new DataTable();

        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        // Gets env from above, and pulls the file path from app.config. Uses env to put into correct folder.
        public string path = ConfigurationManager.AppSettings.Get("DIRECTORY") + "\\" + Authorizations.env + "\\";

        public Authorizations(System.ComponentModel.BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Returns the number of rows parsed, or 0 with nothing serialised if the destination comes
        /// back null. Any failure inside the try, the RFC call and row parsing included, is
        /// rethrown as a plain Exception that carries only the message, so callers lose the
        /// original type and stack trace.
        /// </summary>
        public int GetUsersToRoles(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int numRowsRead = 0;
            // Reset drops the columns as well as the rows, so the columns have to be added again
            // before NewRow is used.
            dt.Reset();
            dt.Columns.Add("AGR_NAME");
            dt.Columns.Add("UNAME");
            dt.Columns.Add("FROM_DAT");
            dt.Columns.Add("TO_DAT");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction rfcfunc = repo.CreateFunction("RFC_READ_TABLE");

                    // specify the table and the conditions for filtering in the function
                    rfcfunc.SetValue("QUERY_TABLE", "AGR_USERS");
                    // RFC_READ_TABLE joins the requested fields of each row into the WA string
                    // with this delimiter, and the loop splits on it; a field holding a semicolon
                    // would move the later pieces.
                    rfcfunc.SetValue("DELIMITER", ";");
                    rfcfunc.SetValue("NO_DATA", "");

                    // The order of these FIELDS rows fixes the order of pieces in WA, so split[0]
                    // to split[3] map to AGR_NAME, UNAME, FROM_DAT and TO_DAT; reordering fields
                    // means reordering those indexes.
                    IRfcTable fields = rfcfunc.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AGR_NAME");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "UNAME");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "FROM_DAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "TO_DAT");

                    IRfcTable options = rfcfunc.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "AGR_NAME LIKE '%0545%' OR AGR_NAME LIKE '%0245%'");

                    // Call the function with destination
                    rfcfunc.Invoke(rfcDestination);

                    IRfcTable data = rfcfunc.GetTable("DATA");
                    int total = data.Count;
                    // Spreads pbSections over the rows so the last report equals pbSections: with
                    // pbSections 10 and 4 rows, step is 2.5 and the loop reports 2, 5, 8 and 10,
                    // because Convert.ToInt32 rounds 2.5 to 2 and 7.5 to 8. With no rows step is
                    // 0, nothing is reported and an empty table is still serialised.
                    decimal step = total > 0 ? (decimal)pbSections / total : 0;
                    decimal progress = step;

                    foreach (IRfcStructure line in data)
                    {
                        string row = line.GetValue("WA").ToString();
                        string[] split = row.Split(new[] { ';' });
                        DataRow newRow = dt.NewRow();
                        newRow["AGR_NAME"] = split[0].ToString().Trim();
                        newRow["UNAME"] = split[1].ToString().Trim();
                        newRow["FROM_DAT"] = split[2].ToString();
                        newRow["TO_DAT"] = split[3].ToString();
                        dt.Rows.Add(newRow);
                        numRowsRead++;
                        Debug.WriteLine("AGR_USERS row: " + numRowsRead.ToString());

                        // Changes progress bar by given amount:
                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }

                    // Reached only after every row is parsed, so a failure partway through the
                    // loop serialises nothing.
                    json.serialize(dt, "AGR_USERS");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
            }

            return numRowsRead;
        }

        /// <summary>
        /// Reads the S_TCODE entries of AGR_1251 for the same roles, keeping the role name and LOW.
        /// Returns the row count, or 0 if the destination is null.
        /// </summary>
        public int GetRolesToTcodes(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int numRowsRead = 0;
            dt2.Reset();
            dt2.Columns.Add("AGR_NAME");
            dt2.Columns.Add("LOW");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction rfcfunc = repo.CreateFunction("RFC_READ_TABLE");

                    // specify the table and the conditions for filtering in the function
                    rfcfunc.SetValue("QUERY_TABLE", "AGR_1251");
                    rfcfunc.SetValue("DELIMITER", ";");
                    rfcfunc.SetValue("NO_DATA", "");

                    IRfcTable fields = rfcfunc.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "AGR_NAME");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "LOW");

                    IRfcTable options = rfcfunc.GetTable("OPTIONS");
                    options.Append();
                    // OPTIONS rows are joined in order into one WHERE clause, so the trailing
                    // space after AND keeps it apart from OBJECT, and the parentheses make the OR
                    // bind before the AND.
                    options.SetValue("TEXT", "(AGR_NAME LIKE '%0545%' OR AGR_NAME LIKE '%0245%') AND ");
                    options.Append();
                    options.SetValue("TEXT", "OBJECT EQ 'S_TCODE'");

                    // Call the function with destination
                    rfcfunc.Invoke(rfcDestination);

                    IRfcTable data = rfcfunc.GetTable("DATA");
                    int total = data.Count;
                    decimal step = total > 0 ? (decimal)pbSections / total : 0;
                    decimal progress = step;

                    foreach (IRfcStructure line in data)
                    {
                        string row = line.GetValue("WA").ToString();
                        string[] split = row.Split(new[] { ';' });
                        DataRow newRow = dt2.NewRow();
                        newRow["AGR_NAME"] = split[0].ToString().Trim();
                        newRow["LOW"] = split[1].ToString().Trim();
                        dt2.Rows.Add(newRow);
                        numRowsRead++;
                        Debug.WriteLine("AGR_1251 row: " + numRowsRead.ToString());

                        // Changes progress bar by given amount:
                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }

                    json.serialize(dt2, "AGR_1251");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
            }

            return numRowsRead;
        }

        /// <summary>
        /// The JSON file is read before the try, so a missing file or bad JSON surfaces as its own
        /// exception instead of the rewrapped one. Duplicate users are dropped first, because each
        /// user adds one condition to the query. Once the try ends without throwing, including when
        /// the destination is null, getUserLongName runs and reports a second climb up to
        /// pbSections.
        /// </summary>
        public void GetAuthUsers(CustomProgressBar pb, string destinationName, int pbSections)
        {
            // Actually load the file in this time
            DataTable AGR_USERS = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + "AGR_USERS.json"));

            // Removes duplicated names
            AGR_USERS = RemoveDuplicateRows(AGR_USERS, "UNAME");

            int numRowsRead = 0;
            dtU.Reset();
            dtU.Columns.Add("BNAME");
            dtU.Columns.Add("PERSNUMBER");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction rfcfunc = repo.CreateFunction("RFC_READ_TABLE");

                    // specify the table and the conditions for filtering in the function
                    rfcfunc.SetValue("QUERY_TABLE", "USR21");
                    rfcfunc.SetValue("DELIMITER", ";");
                    rfcfunc.SetValue("NO_DATA", "");

                    IRfcTable fields = rfcfunc.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "BNAME");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PERSNUMBER");

                    IRfcTable options = rfcfunc.GetTable("OPTIONS");
                    // Builds the WHERE clause with one OPTIONS row per user: an opening
                    // parenthesis, then BNAME EQ 'name' OR for each user, then BNAME EQ '' to
                    // close the last OR, then the closing parenthesis. Users A and B give (BNAME
                    // EQ 'A' OR BNAME EQ 'B' OR BNAME EQ ''); with no users only BNAME EQ ''
                    // remains.
                    options.Append();
                    options.SetValue("TEXT", "(");
                    foreach (DataRow dtRow in AGR_USERS.Rows)
                    {
                        options.Append();
                        // Doubling single quotes keeps a name that contains one from ending the
                        // literal early.
                        options.SetValue("TEXT", "BNAME EQ '" + dtRow["UNAME"]?.ToString().Replace("'", "''") + "' OR ");
                    }
                    options.Append();
                    options.SetValue("TEXT", "BNAME EQ ''");
                    options.Append();
                    options.SetValue("TEXT", ")");

                    // Call the function with destination
                    rfcfunc.Invoke(rfcDestination);

                    IRfcTable data = rfcfunc.GetTable("DATA");
                    int total = data.Count;
                    decimal step = total > 0 ? (decimal)pbSections / total : 0;
                    decimal progress = step;

                    foreach (IRfcStructure line in data)
                    {
                        string row = line.GetValue("WA").ToString();
                        string[] split = row.Split(new[] { ';' });
                        DataRow newRow = dtU.NewRow();
                        newRow["BNAME"] = split[0].ToString().Trim();
                        newRow["PERSNUMBER"] = split[1].ToString().Trim();
                        dtU.Rows.Add(newRow);
                        numRowsRead++;
                        Debug.WriteLine("USER row: " + numRowsRead.ToString());

                        // Changes progress bar by given amount:
                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }

                    json.serialize(dtU, "USERS");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
            }

            getUserLongName(destinationName, pbSections);
        }

        /// <summary>
        /// Keeps the first row for each distinct value in colName and removes the later ones,
        /// changing dTable itself and returning the same instance; for values A, B, A only the
        /// third row goes. Rows are gathered during the scan and removed afterwards, because
        /// removing from Rows inside the foreach would break the enumeration. Hashtable compares
        /// values with Equals, so "a" and "A" count as different.
        /// </summary>
        public DataTable RemoveDuplicateRows(DataTable dTable, string colName)
        {
            Hashtable hTable = new Hashtable();
            ArrayList duplicateList = new ArrayList();

            //Add list of all the unique item value to hashtable, which stores combination of key, value pair.
            //And add duplicate item value in arraylist.
            foreach (DataRow drow in dTable.Rows)
            {
                if (hTable.Contains(drow[colName]))
                    duplicateList.Add(drow);
                else
                    hTable.Add(drow[colName], string.Empty);
            }

            //Removing a list of duplicate items from datatable.
            foreach (DataRow dRow in duplicateList)
                dTable.Rows.Remove(dRow);

            //Datatable which contains unique records will be return as output.
            return dTable;
        }

        /// <summary>
        /// Reads USERS.json, the name GetAuthUsers passes to json.serialize, and asks ADRP for the
        /// NAME_TEXT of each listed PERSNUMBER, using the same OPTIONS pattern as GetAuthUsers.
        /// Person numbers are not deduplicated, so users who share one add repeated conditions. The
        /// row count goes only to the debug output.
        /// </summary>
        public void getUserLongName(string destinationName, int pbSections)
        {
            // Actually load the file in this time
            DataTable USERS = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + "USERS.json"));

            int numRowsRead = 0;
            dtLU.Reset();
            dtLU.Columns.Add("PERSNUMBER");
            dtLU.Columns.Add("NAME_TEXT");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;

                    IRfcFunction rfcfunc = repo.CreateFunction("RFC_READ_TABLE");

                    // specify the table and the conditions for filtering in the function
                    rfcfunc.SetValue("QUERY_TABLE", "ADRP");
                    rfcfunc.SetValue("DELIMITER", ";");
                    rfcfunc.SetValue("NO_DATA", "");

                    IRfcTable fields = rfcfunc.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PERSNUMBER");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "NAME_TEXT");

                    IRfcTable options = rfcfunc.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "(");
                    foreach (DataRow dtRow in USERS.Rows)
                    {
                        options.Append();
                        options.SetValue("TEXT", "PERSNUMBER EQ '" + dtRow["PERSNUMBER"]?.ToString().Replace("'", "''") + "' OR ");
                    }
                    options.Append();
                    options.SetValue("TEXT", "PERSNUMBER EQ ''");
                    options.Append();
                    options.SetValue("TEXT", ")");

                    // Call the function with destination
                    rfcfunc.Invoke(rfcDestination);

                    IRfcTable data = rfcfunc.GetTable("DATA");
                    int total = data.Count;
                    decimal step = total > 0 ? (decimal)pbSections / total : 0;
                    decimal progress = step;

                    foreach (IRfcStructure line in data)
                    {
                        string row = line.GetValue("WA").ToString();
                        string[] split = row.Split(new[] { ';' });
                        DataRow newRow = dtLU.NewRow();
                        newRow["PERSNUMBER"] = split[0].ToString().Trim();
                        newRow["NAME_TEXT"] = split[1].ToString().Trim();
                        dtLU.Rows.Add(newRow);
                        numRowsRead++;
                        Debug.WriteLine("USER row: " + numRowsRead.ToString());

                        // Changes progress bar by given amount:
                        bw.ReportProgress(Convert.ToInt32(progress));
                        progress += step;
                    }

                    json.serialize(dtLU, "USERNAME");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get Prod. Order (AFPO) error: " + ex.Message);
            }
        }
    }
}
