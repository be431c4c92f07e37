/*
 * Reads configured bills of material from SAP over RFC. loadOrders calls LoadCustomerConfigs,
 * which uses RFC_READ_TABLE on VBAP to collect every item whose material equals one fixed value as
 * a CustomerConfig. It then calls ReadConfiguration for each item, which runs
 * CS_BOM_EXPL_MAT_V2_RFC and tags the STB rows with the order and item. All rows are merged and
 * passed once to json.serialize as ORDER_CONFIGS. ReadDesign separately reads three tables from
 * BAPI_UI_GETDETAIL into DataTables local to it, and each RFC method stores its destination in the
 * shared rfcDestination field.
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
    class ReadVariantConfig : SAPConnectorInterface
    {
        /// <summary>
        /// Each RFC method reassigns this from its own destinationName before using it.
        /// </summary>
        private RfcDestination rfcDestination;
        /// <summary>
        /// loadOrders reports progress through this worker, which must have WorkerReportsProgress
        /// set.
        /// </summary>
        public System.ComponentModel.BackgroundWorker bw;
        /// <summary>
        /// The NAME app setting is read when the instance is created, and a missing key yields
        /// null.
        /// </summary>
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Here the form instance is used only for its SetProgressBar helper.
        /// </summary>
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();
        /// <summary>
        /// No plant is taken here, because ReadConfiguration sends a fixed WERKS.
        /// </summary>
        public ReadVariantConfig(System.ComponentModel.BackgroundWorker worker)
        {
            this.bw = worker;
        }
        #region load BOMS from ERP
        /// <summary>
        /// Returns the number of items found, not the number of BOM rows. The combined table is
        /// serialized only after the last item, so an exception rethrown midway means nothing is
        /// passed to json.serialize.
        /// </summary>
        public int loadOrders(CustomProgressBar pb, string destinationName, int pbSections)
        {
            DataTable dtBOM = new DataTable();
            DataTable dtbomResultSet = new DataTable();
            List<SAP_NET_App.DatabaseDownloads.CustomerConfig> vconfig = new List<SAP_NET_App.DatabaseDownloads.CustomerConfig>();
            vconfig = LoadCustomerConfigs(pb, destinationName);
            int ordersLength = vconfig.Count;
            // With 100 sections and 8 items the step is 12.5, and Convert.ToInt32 rounds the
            // running values to 12, 25, 38, 50, 62, 75, 88 and 100.
            decimal step = ordersLength > 0 ? pbSections / (decimal)ordersLength : 0;
            decimal val = step;
            for (int i = 0; i < vconfig.Count; i++)
            {
                // When an item's explosion fails with a non-runtime ABAP error or a general error,
                // the result is an empty table that adds nothing to the merge.
                dtBOM = ReadConfiguration(destinationName, vconfig[i]);
                if (dtBOM != null)
                {
                    dtbomResultSet.Merge(dtBOM);
                }
                else
                {
                    Debug.WriteLine("dtBOM is null ");
                }
                bw.ReportProgress(Convert.ToInt32(val));
                val = val + step;
                Debug.WriteLine("E BOM exported: " + i);
            }
            // Merge uses MissingSchemaAction.Add, so the first non-empty STB table sets the
            // columns of the combined result.
            json.serialize(dtbomResultSet, "ORDER_CONFIGS");
            return vconfig.Count;
        }
        /// <summary>
        /// Reads the CHARGROUPS, CHARGROUPSLANG and CHARS tables of one fixed design name into
        /// local DataTables. Network, logon and ABAP runtime errors are rethrown, while other
        /// errors are only written to debug output.
        /// </summary>
        public void ReadDesign( string destinationName, int pbSections)
        {
            DataTable dtBOM = new DataTable();
            try
            {
                this.rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = this.rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction f = repo.CreateFunction("BAPI_UI_GETDETAIL");

                    f.SetValue("DESIGNNAME", "VC_PB_ADV_DEL_SYS");
                    f.Invoke(this.rfcDestination);

                    IRfcTable charGroups = f.GetTable("CHARGROUPS");
                    DataTable cht = GetDataTableFromRFCTable(charGroups);

                    IRfcTable charGroupsLang = f.GetTable("CHARGROUPSLANG");
                    DataTable chtLang = GetDataTableFromRFCTable(charGroupsLang);

                    IRfcTable chars = f.GetTable("CHARS");
                    DataTable charsT = GetDataTableFromRFCTable(chars);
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
                Debug.WriteLine("RfcAbapBaseException: " + Ex.ErrorCode.ToString());
            }
            catch (Exception Ex)
            {
                Debug.WriteLine("Exception: " + Ex.Message);
            }

        }
        /// <summary>
        /// Returns one CustomerConfig for each VBAP row whose MATNR equals the fixed value, built
        /// from the four requested fields in FIELDS order. Every error is rethrown, and a null
        /// destination gives an empty list.
        /// </summary>
        public List<SAP_NET_App.DatabaseDownloads.CustomerConfig> LoadCustomerConfigs(CustomProgressBar pb, string destinationName)
        {
            string VBELN, POSNR, MATNR, CUOBJ;
            List<SAP_NET_App.DatabaseDownloads.CustomerConfig> configurations = new List<SAP_NET_App.DatabaseDownloads.CustomerConfig>();
            try
            {
                this.rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = this.rfcDestination.Repository;
                    IRfcFunction f = repo.CreateFunction("RFC_READ_TABLE");
                    f.SetValue("QUERY_TABLE", "VBAP");
                    f.SetValue("DELIMITER", ";");
                    f.SetValue("NO_DATA", "");
                    //field content
                    IRfcTable fields = f.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VBELN");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "POSNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "MATNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "CUOBJ");
                    //where condition
                    IRfcTable options = f.GetTable("OPTIONS");
                    options.Append();
                    options.SetValue("TEXT", "MATNR EQ 'VC_PB_ADV_DEL_SYS'");
                    //execute function
                    f.Invoke(this.rfcDestination);
                    //get result data
                    IRfcTable result = f.GetTable("DATA");
                    // This is integer division: 3 rows give 33, more than 100 rows give 0, and no
                    // rows give 0 without dividing.
                    int step = result.Count > 0 ? 100 / result.Count : 0;
                    foreach (IRfcStructure row in result)
                    {
                        // Each row passes the same step and a fixed label to the form.
                        this.dd.SetProgressBar(pb, step, "hi");
                        String joinedRows = row.GetValue("WA").ToString();
                        String[] splitedRows = joinedRows.Split(';');
                        // The parts follow the FIELDS order. A row with fewer than four parts
                        // throws IndexOutOfRangeException, which the last catch rethrows.
                        VBELN = splitedRows[0].ToString().Trim();
                        POSNR = splitedRows[1].ToString().Trim();
                        MATNR = splitedRows[2].ToString().Trim();
                        CUOBJ = splitedRows[3].ToString().Trim();
                        SAP_NET_App.DatabaseDownloads.CustomerConfig cc = new SAP_NET_App.DatabaseDownloads.CustomerConfig(VBELN, POSNR, MATNR, CUOBJ);
                        step = step++;
                        configurations.Add(cc);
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
            return configurations;
        }
        /// <summary>
        /// Explodes the BOM for one item's configuration and material, and returns the STB rows
        /// with VBELN and POS added. Network, logon and ABAP runtime errors are rethrown. Other
        /// ABAP and general errors are only logged, and the table returned is empty.
        /// </summary>
        public DataTable ReadConfiguration(string destinationName, SAP_NET_App.DatabaseDownloads.CustomerConfig configuration)
        {
            DataTable dtBOM = new DataTable();
            try
            {
                this.rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = this.rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction f = repo.CreateFunction("CS_BOM_EXPL_MAT_V2_RFC");

                    // CAPID, EMENG, MEHRS, STLAN, WERKS and the date are fixed, so only CUOBJ and
                    // MTNRV change from one item to the next.
                    f.SetValue("CAPID", "PP01");
                    f.SetValue("CUOBJ", configuration.Configuration);
                    // Convert.ToDateTime parses the text with the current culture, so the day and
                    // month order depends on the machine's settings.
                    f.SetValue("DATUV", Convert.ToDateTime("01.04.2020"));
                    f.SetValue("EMENG", "1");
                    f.SetValue("MEHRS", "1");
                    f.SetValue("MTNRV", configuration.Material);
                    f.SetValue("STLAN", "1");
                    f.SetValue("WERKS", "545V");

                    f.Invoke(this.rfcDestination);

                    IRfcTable stb = f.GetTable("STB");
                    
                    // Columns come from the STB metadata, so an explosion with no rows still
                    // yields a table with the full schema.
                    DataTable m = GetDataTableFromRFCTable(stb);
                    m.Columns.Add("VBELN");
                    m.Columns.Add("POS");
                    // Stamping each row with the order and item keeps rows from different items
                    // apart after loadOrders merges them.
                    foreach (DataRow r in m.Rows)
                    {
                        r["VBELN"] = configuration.SalesOrder;
                        r["POS"] = configuration.SalesOrderItem;
                    }
                    dtBOM.Merge(m);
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
                Debug.WriteLine("RfcAbapBaseException: " + Ex.ErrorCode.ToString());
            }
            catch (Exception Ex)
            {
                Debug.WriteLine("Exception: " + Ex.Message);
            }
            return dtBOM;
        }

        /// <summary>
        /// Creates one string column per element of the line type, then copies each row through
        /// GetString. Every value arrives as text, and the metadata is looked up again for each
        /// cell.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dt = new DataTable();
            // Visits indices 0 to ElementCount - 1. With zero elements neither loop adds columns,
            // and rows come out empty.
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
        #endregion
    }
}
