/*
 * Pulls stock and requirement data from SAP over RFC for the plant given to the constructor.
 * loadOrders asks LoadOrders for sales order numbers, which it reads from VBAK through
 * RFC_READ_TABLE, and then calls GetPartRequestMaterialsByOrder once per order. That method reads
 * the ZPT_PART_REQT rows for the order and calls ReadMD04Bapi for each material, which runs
 * MD_STOCK_REQUIREMENTS_LIST_API and tags the returned MDEZX rows with material, sales order and
 * item. The rows for one order are merged and passed to json.serialize. Every RFC method looks up
 * the destination again by name and stores it in the shared rfcDestination field, while progress
 * goes to the BackgroundWorker and to the dd form.
 */
using Newtonsoft.Json;
using SAP.Middleware.Connector;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

namespace SAP_NET_App
{
    class ReadMD04 : SAPConnectorInterface
    {
        /// <summary>
        /// Each RFC method reassigns this from its own destinationName before using it, so no
        /// method relies on a value left behind by another.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// Sent as WERKS to the stock/requirements call and appended to the output name in
        /// GetPartRequestMaterialsByOrder.
        /// </summary>
        private string plant;
        /// <summary>
        /// loadOrders calls ReportProgress on this after each order, and BackgroundWorker throws
        /// there unless WorkerReportsProgress is set.
        /// </summary>
        public System.ComponentModel.BackgroundWorker bw;
        /// <summary>
        /// The NAME app setting is read when the instance is created, and a missing key yields
        /// null.
        /// </summary>
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Here the form instance is used only for its SetProgressBar and SetListBoxConsole
        /// helpers.
        /// </summary>
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();
        public ReadMD04(System.ComponentModel.BackgroundWorker worker, String _plant)
        {
            this.bw = worker;
            this.plant = _plant;
        }
        #region load BOMS from ERP
        /// <summary>
        /// Returns 1 no matter how many orders were processed. An exception from LoadOrders or from
        /// any order ends the loop and propagates to the caller.
        /// </summary>
        public int loadOrders(CustomProgressBar pb, string destinationName, int pbSections, string onlySalesOrder)
        {
            DataTable dtBOM = new DataTable();
            DataTable ms = new DataTable();
            List<string> orders = LoadOrders(pb, destinationName, onlySalesOrder);
            int ordersLength = orders.Count;
            // The decimal cast keeps the fraction, so 100 sections over 8 orders gives 12.5 rather
            // than 12. With no orders the step is 0 and the loop does not run.
            decimal step = ordersLength > 0 ? pbSections / (decimal)ordersLength : 0;
            decimal val = step;
            for (int i = 0; i < orders.Count; i++)
            {
                dtBOM = GetPartRequestMaterialsByOrder(destinationName, orders[i]);
                // Convert.ToInt32 rounds halves to even, so with a step of 12.5 the reported
                // values are 12, 25, 38, 50, 62, 75, 88 and 100.
                bw.ReportProgress(Convert.ToInt32(val));
                val = val + step;
                Debug.WriteLine("E BOM exported: " + i);
            }
            return 1;
        }
        /// <summary>
        /// Returns the trimmed VBELN values from VBAK, either for one given order or for the fixed
        /// range below. Every failure is rethrown as a plain Exception that carries only the inner
        /// message. If the destination lookup gives null, the list comes back empty.
        /// </summary>
        public List<string> LoadOrders(CustomProgressBar pb, string destinationName, string onlySalesOrder)
        {
            List<string> salesOrders = new List<string>();
            try
            {
                this.rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = this.rfcDestination.Repository;
                    IRfcFunction f = repo.CreateFunction("RFC_READ_TABLE");
                    f.SetValue("QUERY_TABLE", "VBAK");
                    // This delimiter joins the requested fields inside each WA string, and the
                    // loop below splits on it.
                    f.SetValue("DELIMITER", ";");
                    f.SetValue("NO_DATA", "");
                    //field content
                    IRfcTable fields = f.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");
                    //where condition
                    IRfcTable options = f.GetTable("OPTIONS");
                    options.Append();
                    // Only the empty string selects the range. A null value is not equal to "", so
                    // it takes this branch, and EscapeQueryValue turns it into an empty literal.
                    if (onlySalesOrder != "")
                    {
                        // Quotes are doubled before the value is inlined, so O'1 becomes 'O''1'
                        // and stays one literal.
                        options.SetValue("TEXT", "(VBELN EQ '" + EscapeQueryValue(onlySalesOrder) + "')");
                    } else
                    {
                        options.SetValue("TEXT", "(VBELN BETWEEN '0498000000' AND '0498999999')");
                    }
                    //execute function
                    f.Invoke(this.rfcDestination);
                    //get result data
                    IRfcTable result = f.GetTable("DATA");
                    // This is integer division: 3 rows give 33, 150 rows give 0, and no rows give
                    // 0 without dividing.
                    int step = result.Count > 0 ? 100 / result.Count : 0;
                    foreach (IRfcStructure row in result)
                    {
                        this.dd.SetProgressBar(pb, step, step.ToString());
                        String joinedRows = row.GetValue("WA").ToString();
                        String[] splitedRows = joinedRows.Split(';');
                        // Only one field was requested, so the first part holds the whole value,
                        // and Trim removes the padding.
                        salesOrders.Add(splitedRows[0].ToString().Trim());
                    }
                }
            }
            catch (RfcCommunicationException Ex)
            {
                // network problem...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (RfcLogonException Ex)
            {
                // user could not be logged on...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (RfcAbapRuntimeException Ex)
            {
                // serious problem on ABAP system side...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (RfcAbapBaseException Ex)
            {
                // The function module returned an ABAP exception, an ABAP message
                // or an ABAP class-based exception...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (Exception Ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            return salesOrders;
        }
        /// <summary>
        /// Reads MATNR, MENGE, VBELN and VBELP for every ZPT_PART_REQT row of one sales order. It
        /// runs ReadMD04Bapi per row, merges all the results, serializes them and returns them. Any
        /// failure, including a row with fewer than four parts, is rethrown with the order number
        /// in the message.
        /// </summary>
        public DataTable GetPartRequestMaterialsByOrder(string destinationName, string salesOrder)
        {
            DataTable ms = new DataTable();
            DataTable dtBom = new DataTable();
            DataTable result = new DataTable();
            int rowCount = 0;
            ms.Clear();
            dtBom.Clear();
            dtBom.Columns.Add("MATNR");
            dtBom.Columns.Add("MENGE");
            dtBom.Columns.Add("VBELN");
            dtBom.Columns.Add("VBELP");
            try
            {
                this.rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = this.rfcDestination.Repository;
                    IRfcFunction f = repo.CreateFunction("RFC_READ_TABLE");
                    f.SetValue("QUERY_TABLE", "ZPT_PART_REQT");
                    f.SetValue("DELIMITER", ";");
                    f.SetValue("NO_DATA", "");

                    //field content
                    IRfcTable fields = f.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MENGE");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELP");
                    //where condition
                    IRfcTable options = f.GetTable("OPTIONS");
                    options.Append();
                    // The order is escaped the same way as in LoadOrders.
                    options.SetValue("TEXT", "VBELN EQ '" + EscapeQueryValue(salesOrder) + "'");
                    Debug.WriteLine("ZPT_PART_REQT for: " + salesOrder);
                    //execute function
                    f.Invoke(this.rfcDestination);
                    //get result data
                    IRfcTable qtyMat = f.GetTable("DATA");
                    foreach (IRfcStructure row in qtyMat)
                    {
                        String joinedRows = row.GetValue("WA").ToString();
                        String[] splitedRows = joinedRows.Split(';');
                        DataRow dr = dtBom.NewRow();
                        String material = splitedRows[0].ToString().Trim();
                        String qty = splitedRows[1].ToString().Trim();
                        // Sales order and item are not trimmed, unlike material and quantity, and
                        // are stored as-is in the SO and SOITEM columns.
                        String so = splitedRows[2].ToString();
                        String soItem = splitedRows[3].ToString();
                        rowCount++;
                        Debug.WriteLine("ZPT_PART_REQT row: " + rowCount);
                        dd.SetListBoxConsole("ZPT_PART_REQT row: " + rowCount);
                        // Each requirement row costs a separate RFC round trip.
                        ms = ReadMD04Bapi(material, qty, so, soItem, destinationName);
                        // Merge uses MissingSchemaAction.Add by default. The first non-empty table
                        // sets result's columns, later tables append their rows, and any new
                        // columns are added.
                        result.Merge(ms);
                        ms.Clear();

                    }
                    // Order 100 in plant P1 gives the name MD04_100_P1. The table is passed even
                    // when no requirement rows matched.
                    json.serialize(result, "MD04_" + salesOrder + "_" + this.plant);
                }
            }
            catch (System.IndexOutOfRangeException ex)
            {
                Debug.WriteLine("No Part Request for (1): " + salesOrder);
                throw new Exception("Error when exporting MD04 for sales order " + salesOrder + ": " + ex.Message);
            }
            catch (RfcAbapBaseException ex)
            {
                Debug.WriteLine("No Part Request for: " + salesOrder);
                throw new Exception("Error when exporting MD04 for sales order " + salesOrder + ": " + ex.Message);

            }
            catch (Exception ex)
            {
                throw new Exception("Error when exporting MD04 for sales order " + salesOrder + ": " + ex.Message);
            }
            return result;
        }
        #endregion
        #region Dependend methods
        /// <summary>
        /// Returns the MDEZX rows for the material in this.plant, with MATERIAL, SO and SOITEM
        /// columns added. Communication, logon and ABAP runtime errors are rethrown. Other ABAP
        /// errors and any other exception are only written to debug output, and the table returned
        /// is empty, so the caller's merge adds nothing for that material.
        /// </summary>
        public DataTable ReadMD04Bapi(string material, string qty, string so, string soItem, string destinationName)
        {
            DataTable md04 = new DataTable();
            try
            {
                this.rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = this.rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction f = repo.CreateFunction("MD_STOCK_REQUIREMENTS_LIST_API");

                    f.SetValue("MATNR", material);
                    f.SetValue("WERKS", this.plant);
                    f.Invoke(this.rfcDestination);

                    IRfcTable md04Table = f.GetTable("MDEZX");

                    // Columns come from the table metadata, so they exist even when MDEZX has no
                    // rows.
                    DataTable m = GetDataTableFromRFCTable(md04Table);
                    m.Columns.Add("MATERIAL");
                    m.Columns.Add("SO");
                    m.Columns.Add("SOITEM");
                    // Stamping every row keeps rows from different materials and items
                    // distinguishable once they are merged into one table.
                    foreach (DataRow r in m.Rows)
                    {
                        r["MATERIAL"] = material;
                        r["SO"] = so;
                        r["SOITEM"] = soItem;
                    }
                    md04.Merge(m);
                }
            }
            catch (RfcCommunicationException Ex)
            {
                // network problem...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (RfcLogonException Ex)
            {
                // user could not be logged on...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (RfcAbapRuntimeException Ex)
            {
                // serious problem on ABAP system side...
                throw new Exception("Error when exporting BOMs for plant 545V: " + Ex.Message);
            }
            catch (RfcAbapBaseException Ex)
            {
                // The function module returned an ABAP exception, an ABAP message
                // or an ABAP class-based exception...
                Debug.WriteLine("RfcAbapBaseException: " + Ex.Message.ToString());
            }
            catch (Exception Ex)
            {
                Debug.WriteLine("Exception: " + Ex.Message);
            }
            return md04;
        }

        /// <summary>
        /// Creates one column per element of the table's line type, in metadata order, and then
        /// copies each row through GetString, so every value arrives as text. The metadata is
        /// fetched again for each cell.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dt = new DataTable();
            // With <= and ElementCount - 1, the loop visits indices 0 to ElementCount - 1. With
            // zero elements, no columns are added and rows come out empty.
            for (var i = 0; i <= functionRfcTable.ElementCount - 1; i++)

            {
                var rfcStructureMetadata = functionRfcTable.GetElementMetadata(i);
                dt.Columns.Add(rfcStructureMetadata.Name);
            }

            foreach (var row in functionRfcTable)
            {
                DataRow dr = dt.NewRow();
                for (var i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    var rfcStructureMetadata = functionRfcTable.GetElementMetadata(i);
                    dr[rfcStructureMetadata.Name] = row.GetString(rfcStructureMetadata.Name);
                }
                dt.Rows.Add(dr);
            }

            return dt;

        }

        /// <summary>
        /// Doubles single quotes so the value fits inside an RFC_READ_TABLE OPTIONS literal, and
        /// maps null to an empty string: O'1 becomes O''1.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
        #endregion
    }
}
