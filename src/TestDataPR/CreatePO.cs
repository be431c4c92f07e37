/*
 * Reads part-request rows for one sales order and a list of material numbers from a custom table
 * through RFC_READ_TABLE. It then creates one purchase order for those rows with BAPI_PO_CREATE,
 * followed by a commit. loadDataSPR and loadDataMPR differ only in the table queried and the name
 * of the sales-order item field. Both refill the shared materials list and then call
 * createPO_BAPI, which reads that list, so calling createPO_BAPI on its own uses whatever the last
 * load left behind. The BAPI's RETURN messages come back as a DataTable built by
 * GetDataTableFromRFCTable.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using SAP.Middleware.Connector;

namespace SAP_NET_App.TestDataPR
{
    public class CreatePO
    {
        RfcDestination rfcDestination;
        string destinationName = ConfigurationManager.AppSettings["NAME"];
        /// <summary>
        /// Filled by the load methods with one entry per returned table row, numbered 10, 20, 30 in
        /// read order; createPO_BAPI turns each entry into one PO item.
        /// </summary>
        private List<POitem> materials = new List<POitem>();
        DataTable dt = new DataTable();
        /// <summary>
        /// Material numbers from the caller's lines, with line breaks removed and blank lines
        /// dropped; they feed the MATNR part of the WHERE clause.
        /// </summary>
        private List<string> mat = new List<string>();

        public CreatePO()
        {
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted literal of the RFC_READ_TABLE
        /// WHERE text, e.g. O'B becomes O''B; null passes through unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Both lists are cleared first, so results from an earlier call never mix with this one.
        /// Any failure while reading, including an empty material list, is rethrown as a plain
        /// Exception with the original message appended, and createPO_BAPI runs only after the read
        /// succeeds. If the destination is null the read is skipped and createPO_BAPI is still
        /// called.
        /// </summary>
        public DataTable loadDataSPR(string so, string[] allLines)
        {
            mat.Clear();
            foreach(string x in allLines)
            {
                // Each line is stripped of CR and LF characters before the empty check, so a line
                // holding only a line break is skipped.
                string s = x.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");

                if (!s.Equals(""))
                {
                    mat.Add(s);
                }
            }

            materials.Clear();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    IRfcFunction zptPartData = rfcRepository.CreateFunction("RFC_READ_TABLE");
                    // RFC_READ_TABLE returns each row as one WA string, with the requested fields
                    // joined by the DELIMITER in FIELDS order.
                    zptPartData.SetValue("QUERY_TABLE", "ZPT_PART_REQT");
                    zptPartData.SetValue("DELIMITER", ";");
                    zptPartData.SetValue("NO_DATA", "");

                    //Set the fields.
                    IRfcTable zptPartData_Fields = zptPartData.GetTable("FIELDS");
                        // Material Number
                        zptPartData_Fields.Append();
                        zptPartData_Fields.SetValue("FIELDNAME", "MATNR");

                        // Quantity
                        zptPartData_Fields.Append();
                        zptPartData_Fields.SetValue("FIELDNAME", "MENGE");

                        // Sales Order
                        zptPartData_Fields.Append();
                        zptPartData_Fields.SetValue("FIELDNAME", "VBELN");

                        // Sales Order Item
                        zptPartData_Fields.Append();
                        zptPartData_Fields.SetValue("FIELDNAME", "POSNR");

                    //Set the where condition.
                    IRfcTable zptPartData_Options = zptPartData.GetTable("OPTIONS");
                    
                        // Sales Order
                        zptPartData_Options.Append();
                        // The sales order is prefixed with a zero before comparison with VBELN, so
                        // so = 12345 gives (VBELN EQ '012345') AND. RFC_READ_TABLE joins the
                        // OPTIONS lines into one WHERE clause.
                        zptPartData_Options.SetValue("TEXT", "(VBELN EQ '" + "0" + EscapeLiteral(so) + "') AND ");

                        // Material
                        zptPartData_Options.Append();
                        zptPartData_Options.SetValue("TEXT", "(");

                        int iS = mat.Count;

                        // Every material is emitted followed by OR, and the last one is written
                        // once more without OR to close the parenthesis; repeating it leaves the
                        // match set the same. For mat = A, B the lines read (, MATNR EQ 'A' OR,
                        // MATNR EQ 'B' OR, MATNR EQ 'B'). With no materials, ElementAt(-1) throws
                        // and the catch below rewraps it.
                        for (int k = 0; k < iS; k++)
                        {
                            zptPartData_Options.Append();
                            zptPartData_Options.SetValue("TEXT", "MATNR EQ '" + EscapeLiteral(mat.ElementAt(k)) + "' OR ");
                        }
                        zptPartData_Options.Append();
                        zptPartData_Options.SetValue("TEXT", "MATNR EQ '" + EscapeLiteral(mat.ElementAt(iS - 1)) + "')");

                    zptPartData.Invoke(rfcDestination);

                    IRfcTable res = zptPartData.GetTable("DATA");
                    // PO item numbers start at 10 and step by 10 per returned row, so three rows
                    // get 10, 20 and 30.
                    int item = 10;
                    foreach (IRfcStructure row in res)
                    {
                        var getField = row.GetValue("WA").ToString();
                        // Indexes follow the FIELDS order: 0 MATNR, 1 MENGE, 2 VBELN, 3 POSNR.
                        // MENGE is read but not stored, and Trim removes the padding of the
                        // fixed-width fields.
                        string[] myField = getField.Split(';');
                        POitem mat = new POitem(myField[0].ToString().Trim());
                        mat.SalesOrder = myField[2].ToString().Trim();
                        mat.SalesOrderItem = myField[3].ToString().Trim();
                        mat.Item = item;
                        materials.Add(mat);
                        item = item + 10;
                    }
                }
            } catch (Exception e) { throw new Exception("Error when reading the part requests: " + e.Message); }

            dt = createPO_BAPI(so);

            return dt;
        }

        /// <summary>
        /// Same flow as loadDataSPR, but it queries ZTPT_PART_REQT and takes the sales-order item
        /// from VBELP instead of POSNR; the materials list and PO creation that follow are the
        /// same.
        /// </summary>
        public DataTable loadDataMPR(string so, string[] allLines)
        {
            mat.Clear();
            foreach (string x in allLines)
            {
                string s = x.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");

                if (!s.Equals(""))
                {
                    mat.Add(s);
                }
            }

            materials.Clear();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcRepository = rfcDestination.Repository;

                    IRfcFunction zptPartData = rfcRepository.CreateFunction("RFC_READ_TABLE");
                    zptPartData.SetValue("QUERY_TABLE", "ZTPT_PART_REQT");
                    zptPartData.SetValue("DELIMITER", ";");
                    zptPartData.SetValue("NO_DATA", "");

                    //Set the fields.
                    IRfcTable zptPartData_Fields = zptPartData.GetTable("FIELDS");
                    // Material Number
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "MATNR");

                    // Quantity
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "MENGE");

                    // Sales Order
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "VBELN");

                    // Sales Order Item
                    zptPartData_Fields.Append();
                    zptPartData_Fields.SetValue("FIELDNAME", "VBELP");

                    //Set the where condition.
                    IRfcTable zptPartData_Options = zptPartData.GetTable("OPTIONS");

                    // Sales Order
                    zptPartData_Options.Append();
                    zptPartData_Options.SetValue("TEXT", "(VBELN EQ '" + "0" + EscapeLiteral(so) + "') AND ");

                    // Material
                    zptPartData_Options.Append();
                    zptPartData_Options.SetValue("TEXT", "(");

                    int iS = mat.Count;

                    for (int k = 0; k < iS; k++)
                    {
                        zptPartData_Options.Append();
                        zptPartData_Options.SetValue("TEXT", "MATNR EQ '" + EscapeLiteral(mat.ElementAt(k)) + "' OR ");
                    }
                    zptPartData_Options.Append();
                    zptPartData_Options.SetValue("TEXT", "MATNR EQ '" + EscapeLiteral(mat.ElementAt(iS - 1)) + "')");

                    zptPartData.Invoke(rfcDestination);

                    IRfcTable res = zptPartData.GetTable("DATA");
                    int item = 10;
                    foreach (IRfcStructure row in res)
                    {
                        var getField = row.GetValue("WA").ToString();
                        string[] myField = getField.Split(';');
                        POitem mat = new POitem(myField[0].ToString().Trim());
                        mat.SalesOrder = myField[2].ToString().Trim();
                        mat.SalesOrderItem = myField[3].ToString().Trim();
                        mat.Item = item;
                        materials.Add(mat);
                        item = item + 10;
                    }
                }
            }
            catch (Exception e) { throw new Exception("Error when reading the part requests: " + e.Message); }

            dt = createPO_BAPI(so);

            return dt;
        }

        /// <summary>
        /// Builds one PO from a fixed header. For each entry in materials it adds an item, an
        /// account-assignment line and a schedule line, all keyed by the same PO_ITEM string. The
        /// create and the commit run inside one stateful context. RFC and ABAP errors are rethrown
        /// as plain Exceptions carrying the original message.
        /// </summary>
        public DataTable createPO_BAPI(string so)
        {
            int i = 10;
            // Takes the last five characters of the sales order for the WBS element: so = 1234567
            // gives 34567 and then K-34567-0010. This runs before the try block, so an order
            // shorter than five characters throws ArgumentOutOfRangeException unwrapped.
            string so_int = so.Substring(so.Length - 5);
            DataTable resultT = new DataTable();

            try {
                
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository rfcRepository = rfcDestination.Repository;

                if (rfcDestination != null)
                {

                    IRfcFunction createPO = rfcRepository.CreateFunction("BAPI_PO_CREATE");

                    IRfcFunction commit = rfcRepository.CreateFunction("BAPI_TRANSACTION_COMMIT");
                    // WAIT = X makes the commit wait until the update has finished before
                    // returning.
                    commit.SetValue("WAIT", "X");

                        //Header
                        IRfcStructure header = createPO["PO_HEADER"].GetStructure();
                        header.SetValue("DOC_TYPE", "NB");
                        header.SetValue("PURCH_ORG", "5451");
                        header.SetValue("PUR_GROUP", "AUT");
                        header.SetValue("DOC_DATE", DateTime.Now.ToString("yyyy-MM-dd"));
                        header.SetValue("VENDOR", "0000007756");

                        //Items
                        String item_s = "";

                        foreach (POitem row in materials)
                        {
                            i = row.Item;

                            // Pads the item number to a four-character PO_ITEM, so 10 becomes 0010
                            // and 120 becomes 0120. From 1000 upward the result has five
                            // characters.
                            if (i < 100)
                            {
                                item_s = "00" + i.ToString();
                            }
                            else
                            {
                                item_s = "0" + i.ToString();
                            }

                            IRfcTable items = createPO["PO_ITEMS"].GetTable();
                            IRfcStructure item = items.Metadata.LineType.CreateStructure();
                            item.SetValue("PO_ITEM", item_s);
                            item.SetValue("PUR_MAT", row.Material);
                            item.SetValue("PLANT", "5451");
                            item.SetValue("ACCTASSCAT", "M");
                            item.SetValue("NET_PRICE", "5");
                            items.Insert(item);

                            IRfcTable items_Acc = createPO["PO_ITEM_ACCOUNT_ASSIGNMENT"].GetTable();
                            IRfcStructure itemAcc = items_Acc.Metadata.LineType.CreateStructure();
                            itemAcc.SetValue("PO_ITEM", item_s);
                            itemAcc.SetValue("QUANTITY", "10");
                            // The sales order gets the same leading zero used in the read query,
                            // and the account-assignment quantity of 10 matches the schedule line.
                            itemAcc.SetValue("SD_DOC", "0"+so);
                            itemAcc.SetValue("SDOC_ITEM", row.SalesOrderItem);
                            itemAcc.SetValue("WBS_ELEM_E", "K-" + so_int + "-0010");
                            items_Acc.Insert(itemAcc);

                            IRfcTable items_Sch = createPO["PO_ITEM_SCHEDULES"].GetTable();
                            IRfcStructure itemSch = items_Sch.Metadata.LineType.CreateStructure();
                            itemSch.SetValue("PO_ITEM", item_s);
                            itemSch.SetValue("DELIV_DATE", DateTime.Now.AddDays(7).ToString("yyyy-MM-dd"));
                            itemSch.SetValue("QUANTITY", 10);
                            items_Sch.Insert(itemSch);

                            i = i + 10;
                        }


                    // BeginContext and EndContext pin both calls to one session, which
                    // BAPI_TRANSACTION_COMMIT needs in order to commit the work of BAPI_PO_CREATE.
                    // The finally block releases the context even if either call throws.
                    RfcSessionManager.BeginContext(rfcDestination);
                    try
                    {
                        createPO.Invoke(rfcDestination);

                        commit.Invoke(rfcDestination);

                        // RETURN is read after the commit, so it holds the BAPI's messages for
                        // this PO.
                        IRfcTable result = createPO["RETURN"].GetTable();
                        resultT = GetDataTableFromRFCTable(result);
                    }
                    finally
                    {
                        RfcSessionManager.EndContext(rfcDestination);
                    }
                }
            }
            catch (RfcCommunicationException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcLogonException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcAbapRuntimeException e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (RfcAbapBaseException e)
            {
                Debug.WriteLine("RfcAbapBaseException: " + e.ErrorCode.ToString());
                throw new Exception("Error when creating the purchase order: " + e.Message);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: " + e.Message);
                throw new Exception("Error when creating the purchase order: " + e.Message);
            }

            return resultT;
        }

        /// <summary>
        /// Copies an RFC table into a DataTable of string columns, one column per field of the line
        /// type, in metadata order. An empty RFC table gives the columns and no rows.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            var table = new DataTable();


            for (int index = 0; index <= functionRfcTable.ElementCount - 1; index++)
            {
                var columnMetaData = functionRfcTable.GetElementMetadata(index);
                table.Columns.Add(columnMetaData.Name);
            }

            foreach (IRfcStructure row in functionRfcTable)
            {
                var newRow = table.NewRow();

                for (int index = 0; index <= functionRfcTable.ElementCount - 1; index++)
                {
                    var columnMetaData = functionRfcTable.GetElementMetadata(index);
                    // GetString converts every field to text, so numbers and dates arrive as
                    // strings.
                    newRow[columnMetaData.Name] = row.GetString(columnMetaData.Name);
                }

                table.Rows.Add(newRow);
            }

            return table;
        }
    }
}
