/*
 * Drives handling-unit work in an SAP system over RFC through the SAP .NET Connector: it creates a
 * handling unit, packs materials into it, posts goods movements for it and reads its items back.
 * Each public method looks up the configured destination, fills the BAPI's parameters, and where
 * data is changed calls the BAPI and then BAPI_TRANSACTION_COMMIT inside one stateful session.
 * moveHU(string) chains getHUContent into the same goods-movement posting as the two-argument
 * overload, rebuilding the pack list from the returned item rows. All methods share the
 * rfcDestination field, and GetDataTableFromRFCTable turns any RFC table into a string-valued
 * DataTable.
 */
using System;
using System.Data;
using System.Diagnostics;
using SAP.Middleware.Connector;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

namespace SAP_NET_App.TestDataPR
{
    class CreateMaterial
    {
       
        /// <summary>
        /// Read once per instance from the "NAME" app setting; every method passes it to
        /// RfcDestinationManager.GetDestination.
        /// </summary>
        private string destinationName = ConfigurationManager.AppSettings["NAME"];
        /// <summary>
        /// Reassigned at the start of each public method, so it only holds the destination of the
        /// latest call.
        /// </summary>
        private RfcDestination rfcDestination;

        /// <summary>
        /// Returns a one-column table named "Test" holding the new handling unit's HU_EXID in its
        /// single row; if the RfcAbapBaseException handler runs, the table comes back with no
        /// columns or rows.
        /// </summary>
        public DataTable createHU()
        {
            DataTable rfcTableContent = new DataTable();
           
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;
                if (rfcDestination != null)
                {

                    IRfcFunction createHu = repo.CreateFunction("BAPI_HU_CREATE");
                    IRfcFunction bapiCommit = repo.CreateFunction("BAPI_TRANSACTION_COMMIT");

                    // WAIT = "X" makes the commit call wait for the update to finish, so HUHEADER
                    // can be read straight after it.
                    bapiCommit.SetValue("WAIT", "X");
                    IRfcStructure headerproposal = createHu.GetStructure("HEADERPROPOSAL");
                    headerproposal.SetValue("HU_STATUS_INIT", "A");
                    headerproposal.SetValue("PACK_MAT", "PT_CRATE");

                    // The BAPI and the commit must run in the same stateful session; outside a
                    // context each Invoke may use its own connection and the commit would not
                    // cover the BAPI's work.
                    RfcSessionManager.BeginContext(rfcDestination);
                    try
                    {
                        createHu.Invoke(rfcDestination);
                        bapiCommit.Invoke(rfcDestination);
                        // The export structure is read from the function object after both calls,
                        // so the value comes from the create call's output.
                        IRfcStructure huHeader = createHu.GetStructure("HUHEADER");
                        string HUEXID = huHeader.GetValue("HU_EXID").ToString();

                        rfcTableContent.Columns.Add("Test");
                        rfcTableContent.Rows.Add(HUEXID);
                    }
                    finally
                    {
                        RfcSessionManager.EndContext(rfcDestination);
                    }

                }
            }
            catch (RfcCommunicationException ex)
            {
                // The communication, logon and ABAP runtime handlers all rethrow as a plain
                // Exception carrying the connector's message, dropping the original exception
                // type.
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcLogonException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapRuntimeException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapBaseException rfcbaseex)
            {
                // This handler only logs the error code and then falls through to the return, so
                // the caller gets the still-empty table rather than an exception.
                Debug.WriteLine("RfcAbapBaseException: " + rfcbaseex.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                // Any other failure is logged and rethrown with a handling-unit prefix.
                throw new Exception("Error when creating the handling unit: " + ex.Message);
            }
            return rfcTableContent;
        }

        /// <summary>
        /// Builds one string column per field of the RFC table's line type, named after the field,
        /// then copies each row with GetString; an empty RFC table gives a table with columns and
        /// no rows.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dt = new DataTable();
            // ElementCount is the number of fields per line, not the number of rows, so j runs
            // over every field index from 0 to ElementCount - 1.
            for (int j = 0; j <= functionRfcTable.ElementCount - 1; j++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(j);
                dt.Columns.Add(metadata.Name);
            }

            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow r = dt.NewRow();
                for (int j = 0; j <= functionRfcTable.ElementCount - 1; j++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(j);
                    // Every value is stored as a string, whatever its ABAP type, so callers read
                    // the columns with ToString.
                    r[metadata.Name] = row.GetString(metadata.Name);
                }
                dt.Rows.Add(r);
            }
            return dt;
        }

        

        /// <summary>
        /// Returns hu once at least one item was packed and committed, otherwise the empty string;
        /// the returned value never differs from the hu argument.
        /// </summary>
        public string packHU(string hu, List<PackObject> packingList)
        {
            DataTable rfcTableContent = new DataTable();
            string HUID = "";

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    // Each list entry gets its own BAPI_HU_PACK and commit, so if entry 3 fails,
                    // entries 1 and 2 stay packed and committed.
                    for (int i = 0; i < packingList.Count; i++)
                    {
                        IRfcFunction packHu = repo.CreateFunction("BAPI_HU_PACK");
                        IRfcFunction bapiCommit = repo.CreateFunction("BAPI_TRANSACTION_COMMIT");
                        bapiCommit.SetValue("WAIT", "X");

                        // Ten zeros are prefixed to the key as given, e.g. hu "1234" becomes
                        // "00000000001234"; getHUContent pads HU_EXID the same way.
                        packHu.SetValue("HUKEY", "0000000000" + hu);
                        IRfcStructure itemProposal = packHu.GetStructure("ITEMPROPOSAL");
                        itemProposal.SetValue("HU_ITEM_TYPE", "1");
                        itemProposal.SetValue("PACK_QTY", packingList[i].Menge);
                        itemProposal.SetValue("MATERIAL", packingList[i].Material);
                        itemProposal.SetValue("PLANT", "5451");
                        itemProposal.SetValue("STGE_LOC", packingList[i].SLoc);
                        // SalesOrder must not be null here; an empty string means unrestricted
                        // stock and skips the special-stock fields.
                        if (!packingList[i].SalesOrder.Equals(""))
                        {
                            itemProposal.SetValue("SPEC_STOCK", "E");
                            // The stock number is order + "0" + item, e.g. "0012345678" and
                            // "00010" give "0012345678000010", the 16 characters that
                            // moveHU(string) splits back into 10 + 6.
                            itemProposal.SetValue("SP_STCK_NO", packingList[i].SalesOrder + "0" + packingList[i].SalesOrderItem);
                        }

                        RfcSessionManager.BeginContext(rfcDestination);
                        try
                        {
                            packHu.Invoke(rfcDestination);
                            IRfcTable functionRfcTable = packHu.GetTable("RETURN");
                            // A RETURN row of type E or A aborts before the commit; the thrown
                            // Exception is caught by the generic handler below and rethrown with
                            // the packing prefix.
                            foreach (IRfcStructure message in functionRfcTable)
                                if (message.GetString("TYPE") == "E" || message.GetString("TYPE") == "A")
                                    throw new Exception(message.GetString("MESSAGE"));
                            bapiCommit.Invoke(rfcDestination);

                            rfcTableContent = GetDataTableFromRFCTable(functionRfcTable);
                        }
                        finally
                        {
                            RfcSessionManager.EndContext(rfcDestination);
                        }
                        // Set only after the commit and EndContext succeed for this entry, so an
                        // empty list leaves the result as the empty string.
                        HUID = hu;
                        Debug.WriteLine(hu + " - " + packingList[i].Material + "/" + packingList[i].Menge);
                    }
                }
            }
            catch (RfcCommunicationException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcLogonException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapRuntimeException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapBaseException rfcbaseex)
            {
                Debug.WriteLine("RfcAbapBaseException: " + rfcbaseex.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                throw new Exception("Error when packing the handling unit: " + ex.Message);
            }
            // Like createHU, an RfcAbapBaseException is only logged, so the caller may get "" or
            // hu with no exception.
            return HUID;
        }

        /// <summary>
        /// Posts one goods-movement document for all entries of packingList, tied to handling unit
        /// hu, and returns its MAT_DOC number or the empty string when posting fails with a
        /// logged-only exception.
        /// </summary>
        public string moveHU(string hu, List<PackObject> packingList)
        {
            string material_doc = "";

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction moveStockHu = repo.CreateFunction("BAPI_GOODSMVT_CREATE");
                    IRfcFunction bapiCommitMove = repo.CreateFunction("BAPI_TRANSACTION_COMMIT");
                    bapiCommitMove.SetValue("WAIT", "X");

                    IRfcStructure header = moveStockHu.GetStructure("GOODSMVT_HEADER");
                    // Posting and document date are both today's local date in yyyy-MM-dd form.
                    header.SetValue("PSTNG_DATE", DateTime.Now.ToString("yyyy-MM-dd"));
                    header.SetValue("DOC_DATE", DateTime.Now.ToString("yyyy-MM-dd"));

                    IRfcStructure code = moveStockHu.GetStructure("GOODSMVT_CODE");
                    code.SetValue("GM_CODE", "04");

                    foreach (PackObject item in packingList)
                    {
                        // GetTable returns the function's own GOODSMVT_ITEM table each time, so
                        // the inserted rows accumulate into one table with one line per
                        // PackObject.
                        IRfcTable itemList = moveStockHu.GetTable("GOODSMVT_ITEM");
                        IRfcStructure item1 = itemList.Metadata.LineType.CreateStructure();
                        item1.SetValue("MATERIAL", item.Material);
                        item1.SetValue("PLANT", "5451");
                        item1.SetValue("STGE_LOC", item.SLoc);
                        item1.SetValue("MOVE_TYPE", "311");
                        if (!item.SalesOrder.Equals(""))
                        {
                            item1.SetValue("SPEC_STOCK", "E");
                            item1.SetValue("SALES_ORD", item.SalesOrder);
                            // Unlike packHU, order and item go into separate fields here instead
                            // of one combined stock number.
                            item1.SetValue("S_ORD_ITEM", item.SalesOrderItem);                            
                        }
                        item1.SetValue("ENTRY_QNT", item.Menge);
                        item1.SetValue("MOVE_STLOC", "HUTR");
                        
                        itemList.Insert(item1);                        
                    }
                    // A single row links the whole posting to the handling unit; hu is passed
                    // without the ten-zero padding that packHU and getHUContent add.
                    IRfcTable huPackOperation = moveStockHu.GetTable("GOODSMVT_SERV_PART_DATA");
                    IRfcStructure huPackOperationContent = huPackOperation.Metadata.LineType.CreateStructure();                    
                    huPackOperationContent.SetValue("HU_NUMBER", hu);                    
                    huPackOperation.Insert(huPackOperationContent);
                    
                    RfcSessionManager.BeginContext(rfcDestination);
                    try
                    {
                        moveStockHu.Invoke(rfcDestination);
                        bapiCommitMove.Invoke(rfcDestination);
                        IRfcStructure huHeader = moveStockHu.GetStructure("GOODSMVT_HEADRET");
                        // MAT_DOC is read after the commit from the GOODSMVT_HEADRET export.
                        material_doc = huHeader.GetValue("MAT_DOC").ToString();
                    }
                    finally
                    {
                        RfcSessionManager.EndContext(rfcDestination);
                    }

                }
            }
            catch (RfcCommunicationException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcLogonException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapRuntimeException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapBaseException rfcbaseex)
            {
                Debug.WriteLine("RfcAbapBaseException: " + rfcbaseex.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                // Unlike the create and pack methods, other exceptions are only logged, so a
                // failed posting shows up to the caller as an empty document number.
                Debug.WriteLine("Exception: " + ex.Message);
            }
            return material_doc;
        }


        /// <summary>
        /// Reads the unit's items with getHUContent, turns each row into a PackObject, and posts
        /// them with the same goods movement as the two-argument overload; an HU without items
        /// returns "" without any call.
        /// </summary>
        public string moveHU(string hu)
        {
            string material_doc = "";

            // Called outside the try block, so its wrapped exceptions reach the caller of this
            // method unchanged.
            DataTable huContent = getHUContent(hu);

            List<PackObject> packingList = new List<PackObject>();

            // The HUITEM rows must carry the MATERIAL, PACK_QTY, STGE_LOC and SP_STCK_NO columns;
            // a missing one makes the DataRow indexer throw.
            foreach (DataRow row in huContent.Rows)
            {
                PackObject po = new PackObject(row["MATERIAL"].ToString());
                po.Menge = row["PACK_QTY"].ToString();
                po.SLoc = row["STGE_LOC"].ToString();
                
                po.Menge = row["PACK_QTY"].ToString();
                if (!row["SP_STCK_NO"].ToString().Equals(""))
                {
                    // A non-empty stock number is split as in packHU, e.g. "0012345678000010"
                    // gives order "0012345678" and item "000010"; a value shorter than 16
                    // characters makes Substring throw ArgumentOutOfRangeException.
                    po.SalesOrder = row["SP_STCK_NO"].ToString().Substring(0, 10);
                    po.SalesOrderItem = row["SP_STCK_NO"].ToString().Substring(10, 6);
                }
                else 
                {
                    po.SalesOrder = "";
                    po.SalesOrderItem = "";
                }
                packingList.Add(po);
            }
            
            // An empty item list skips the RFC work entirely and the method returns the empty
            // document number.
            if (packingList.Count > 0)
            {
                try
                {
                    rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                    RfcRepository repo = rfcDestination.Repository;
                    if (rfcDestination != null)
                    {
                        // From here the posting repeats the two-argument moveHU step by step,
                        // including the shared destination lookup, session context and logged-only
                        // handlers.
                        IRfcFunction moveStockHu = repo.CreateFunction("BAPI_GOODSMVT_CREATE");
                        IRfcFunction bapiCommitMove = repo.CreateFunction("BAPI_TRANSACTION_COMMIT");
                        bapiCommitMove.SetValue("WAIT", "X");

                        IRfcStructure header = moveStockHu.GetStructure("GOODSMVT_HEADER");
                        header.SetValue("PSTNG_DATE", DateTime.Now.ToString("yyyy-MM-dd"));
                        header.SetValue("DOC_DATE", DateTime.Now.ToString("yyyy-MM-dd"));

                        IRfcStructure code = moveStockHu.GetStructure("GOODSMVT_CODE");
                        code.SetValue("GM_CODE", "04");

                        foreach (PackObject item in packingList)
                        {
                            IRfcTable itemList = moveStockHu.GetTable("GOODSMVT_ITEM");
                            IRfcStructure item1 = itemList.Metadata.LineType.CreateStructure();
                            item1.SetValue("MATERIAL", item.Material);
                            item1.SetValue("PLANT", "5451");
                            item1.SetValue("STGE_LOC", item.SLoc);
                            item1.SetValue("MOVE_TYPE", "311");
                            if (!item.SalesOrder.Equals(""))
                            {
                                item1.SetValue("SPEC_STOCK", "E");
                                item1.SetValue("SALES_ORD", item.SalesOrder);
                                item1.SetValue("S_ORD_ITEM", item.SalesOrderItem);
                            }
                            item1.SetValue("ENTRY_QNT", item.Menge);
                            item1.SetValue("MOVE_STLOC", "HUTR");

                            itemList.Insert(item1);
                        }
                        IRfcTable huPackOperation = moveStockHu.GetTable("GOODSMVT_SERV_PART_DATA");
                        IRfcStructure huPackOperationContent = huPackOperation.Metadata.LineType.CreateStructure();
                        huPackOperationContent.SetValue("HU_NUMBER", hu);
                        huPackOperation.Insert(huPackOperationContent);

                        RfcSessionManager.BeginContext(rfcDestination);
                        try
                        {
                            moveStockHu.Invoke(rfcDestination);
                            bapiCommitMove.Invoke(rfcDestination);
                            IRfcStructure huHeader = moveStockHu.GetStructure("GOODSMVT_HEADRET");
                            material_doc = huHeader.GetValue("MAT_DOC").ToString();
                        }
                        finally
                        {
                            RfcSessionManager.EndContext(rfcDestination);
                        }

                    }
                }
                catch (RfcCommunicationException ex)
                {
                    throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
                }
                catch (RfcLogonException ex)
                {
                    throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
                }
                catch (RfcAbapRuntimeException ex)
                {
                    throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
                }
                catch (RfcAbapBaseException rfcbaseex)
                {
                    Debug.WriteLine("RfcAbapBaseException: " + rfcbaseex.ErrorCode.ToString());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Exception: " + ex.Message);
                }
            }
            // Logged in every case, including when no posting happened and material_doc is empty.
            Debug.WriteLine("HU packed with mat doc: " + material_doc);
            return material_doc;
        }
        

        /// <summary>
        /// Returns the HUITEM rows of BAPI_HU_GETLIST for one handling unit as a string DataTable;
        /// every failure is rethrown, so callers never see a silently empty result from an
        /// exception.
        /// </summary>
        public DataTable getHUContent(string hu)
        {
            DataTable rfcTableContent = new DataTable();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction huValues = repo.CreateFunction("BAPI_HU_GETLIST");
                    // An empty ONLYKEYS flag asks for full data rather than keys only, which is
                    // what makes the HUITEM table available.
                    huValues.SetValue("ONLYKEYS", "");
                    IRfcTable huList = huValues.GetTable("HUNUMBERS");
                    IRfcStructure huListStructure = huList.Metadata.LineType.CreateStructure();
                    // The external ID is padded with ten leading zeros, matching the HUKEY format
                    // packHU uses.
                    huListStructure.SetValue("HU_EXID", "0000000000" + hu);
                    huList.Insert(huListStructure);
                    // A single call with no session context or commit is opened around it, since
                    // nothing is posted here.
                    huValues.Invoke(rfcDestination);
                    IRfcTable functionRfcTable = huValues.GetTable("HUITEM");

                    rfcTableContent = GetDataTableFromRFCTable(functionRfcTable);
                }
            }
            catch (RfcCommunicationException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcLogonException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapRuntimeException ex)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + ex.Message);
            }
            catch (RfcAbapBaseException rfcbaseex)
            {
                Debug.WriteLine("RfcAbapBaseException: " + rfcbaseex.ErrorCode.ToString());
                // Unlike the other methods, this handler rethrows, so moveHU(string) cannot
                // continue with a partial item list.
                throw new Exception("Error when reading the handling unit: " + rfcbaseex.Message);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception: " + ex.Message);
                throw new Exception("Error when reading the handling unit: " + ex.Message);
            }
            // Holds the converted HUITEM table, or the initial empty table if the destination
            // lookup returned null.
            return rfcTableContent;
        }
    }
}
