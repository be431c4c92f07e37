/*
 * Reads chosen columns of the EKPO and EKKN tables from an SAP system through RFC_READ_TABLE,
 * turns each returned line into a row of one shared DataTable, and passes that table to
 * json.serialize. Both public methods follow the same path. Each resets dt and declares its
 * columns, then opens the named destination. It lists the fields in the same order as the columns
 * and adds a WHERE condition. Finally it invokes the call, splits each returned line on ';' and
 * serializes the table. Because both methods reset the single dt field, calls on one instance must
 * not overlap.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using SAP.Middleware.Connector;
using System.Data;

namespace SAP_NET_App
{
    class PurchaseOrderItemsEKPO : SAPConnectorInterface
    {
        /// <summary>
        /// Reassigned at the start of each query from the destination name passed in, and used only
        /// within that same call.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// Receives progress values. ReportProgress throws unless WorkerReportsProgress is true, so
        /// the worker passed in must have it set.
        /// </summary>
        public BackgroundWorker bw;
        /// <summary>
        /// Built from the NAME app setting when the object is created. serialize receives each
        /// finished table together with its key.
        /// </summary>
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Reused by both methods. Each call runs Reset, which drops earlier columns as well as
        /// rows, before declaring its own columns.
        /// </summary>
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public PurchaseOrderItemsEKPO(BackgroundWorker worker)
        {
            this.bw = worker;
        }

        /// <summary>
        /// Returns the number of EKPO rows read, or 0 when no destination is found. Progress
        /// reports to bw add up to about pbSections across all rows.
        /// </summary>
        public int GetPurchaseOrderItems(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int index = 0;
            // Reset clears the schema too, so columns left by the EKKN method, such as VBELN, are
            // gone before these are added.
            dt.Reset();
            // The column order mirrors the FIELDS order below. Rows are filled by column name, but
            // values are taken by position.
            dt.Columns.Add("EBELN");
            dt.Columns.Add("EBELP");
            dt.Columns.Add("LOEKZ");
            dt.Columns.Add("MATNR");
            dt.Columns.Add("WERKS");
            dt.Columns.Add("LGORT");
            dt.Columns.Add("MENGE");
            dt.Columns.Add("KNTTP");
            dt.Columns.Add("SOBKZ");
            dt.Columns.Add("UMSOK");
            dt.Columns.Add("KZBWS");
            dt.Columns.Add("KZVBR");

            try
            {
                // A failure here, in the remote call or in parsing, ends in the catch below.
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction oFunction = repo.CreateFunction("RFC_READ_TABLE");
                    // RFC_READ_TABLE returns each matching row as one delimited string in the WA
                    // field of DATA. The ';' set here is what the Split below relies on, and an
                    // empty NO_DATA asks for rows rather than only field descriptions.
                    oFunction.SetValue("QUERY_TABLE", "EKPO");
                    oFunction.SetValue("DELIMITER", ";");
                    oFunction.SetValue("NO_DATA", "");
                    // The order of these entries fixes each value's position in WA: EBELN arrives
                    // as values[0] and KZVBR as values[11].
                    IRfcTable targetFields = oFunction.GetTable("FIELDS");

                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "EBELN");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "EBELP");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "LOEKZ");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "MATNR");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "WERKS");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "LGORT");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "MENGE");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "KNTTP");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "SOBKZ");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "UMSOK");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "KZBWS");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "KZVBR");


                    IRfcTable options = oFunction.GetTable("OPTIONS");

                    options.Append();
                    // Keeps rows whose WERKS ends in 45V. The leading % matches any text, so 545V
                    // matches and 545X does not.
                    options.SetValue("TEXT", "WERKS LIKE '%45V'");

                    oFunction.Invoke(rfcDestination);

                    IRfcTable targetTable = oFunction.GetTable("DATA");
                    int iTotalItems = targetTable.Count;
                    // This is the progress share per row. With pbSections 50 and 200 rows it is
                    // 0.25, and the guard keeps an empty result from dividing by zero.
                    decimal fraction = iTotalItems > 0 ? (decimal)pbSections / iTotalItems : 0;
                    // temp is the running total reported after each row: 0.25, 0.5, 0.75 and so
                    // on, up to 50 on the last row. Convert.ToInt32 rounds halves to even, so 0.5
                    // is reported as 0 and 0.75 as 1.
                    decimal temp = fraction;

                    foreach (IRfcStructure row in targetTable)
                    {
                        string strData = row.GetValue("WA").ToString();
                        // Expects 12 parts and no value containing ';'. A line with fewer parts
                        // raises IndexOutOfRangeException, which the catch wraps.
                        string[] values = strData.Split(';');
                        DataRow newRow = dt.NewRow();
                        // Only some fields are trimmed; the others keep the padding RFC_READ_TABLE
                        // gives fixed-width values.
                        newRow["EBELN"] = values[0].ToString().Trim();
                        newRow["EBELP"] = values[1].ToString();
                        newRow["LOEKZ"] = values[2].ToString();
                        newRow["MATNR"] = values[3].ToString().Trim();
                        newRow["WERKS"] = values[4].ToString().Trim();
                        newRow["LGORT"] = values[5].ToString();
                        newRow["MENGE"] = values[6].ToString().Trim();
                        newRow["KNTTP"] = values[7].ToString();
                        newRow["SOBKZ"] = values[8].ToString().Trim();
                        newRow["UMSOK"] = values[9].ToString();
                        newRow["KZBWS"] = values[10].ToString();
                        newRow["KZVBR"] = values[11].ToString();
                        dt.Rows.Add(newRow);
                        index++;
                        bw.ReportProgress(Convert.ToInt32(temp));
                        temp += fraction;
                    }
                    // Reached only when a destination was found, after every row has been added.
                    json.serialize(dt, "EKPO");
                }
            }
            catch (Exception ex)
            {
                // The original exception is not attached as the inner exception, so callers get a
                // plain Exception with only this prefix and its message.
                throw new Exception("Get purchase order items error: " + ex.Message);
            }
            return index;
        }


        /// <summary>
        /// Same flow as the EKPO method, but against EKKN. It reports no progress through bw and
        /// only writes a running count to the debug output. Returns the row count, or 0 when no
        /// destination is found.
        /// </summary>
        public int GetPurchaseOrderAccountAssignment(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int index = 0;
            dt.Reset();
            dt.Columns.Add("EBELN");
            dt.Columns.Add("EBELP");
            dt.Columns.Add("LOEKZ");
            dt.Columns.Add("VBELN");
            dt.Columns.Add("VBELP");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction oFunction = repo.CreateFunction("RFC_READ_TABLE");
                    oFunction.SetValue("QUERY_TABLE", "EKKN");
                    oFunction.SetValue("DELIMITER", ";");
                    oFunction.SetValue("NO_DATA", "");
                    IRfcTable targetFields = oFunction.GetTable("FIELDS");

                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "EBELN");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "EBELP");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "LOEKZ");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "VBELN");
                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "VBELP");

                    IRfcTable options = oFunction.GetTable("OPTIONS");

                    options.Append();
                    // Keeps only rows whose VBELN starts with 0498.
                    options.SetValue("TEXT", "(VBELN LIKE '0498%')");

                    oFunction.Invoke(rfcDestination);

                    IRfcTable targetTable = oFunction.GetTable("DATA");

                    foreach (IRfcStructure row in targetTable)
                    {
                        string strData = row.GetValue("WA").ToString();
                        // Five parts are expected, in the order EBELN, EBELP, LOEKZ, VBELN, VBELP.
                        // Only EBELN is trimmed.
                        string[] values = strData.Split(';');
                        DataRow newRow = dt.NewRow();
                        newRow["EBELN"] = values[0].ToString().Trim();
                        newRow["EBELP"] = values[1].ToString();
                        newRow["LOEKZ"] = values[2].ToString();
                        newRow["VBELN"] = values[3].ToString();
                        newRow["VBELP"] = values[4].ToString();
                        dt.Rows.Add(newRow);
                        index++;
                        System.Diagnostics.Debug.WriteLine("EKKN row: " + index.ToString());
                    }
                    // Since dt is shared, this call has already replaced whatever the EKPO method
                    // left in it.
                    json.serialize(dt, "EKKN");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get purchase order items (AA) error: " + ex.Message);
            }
            return index;
        }
    }
}
