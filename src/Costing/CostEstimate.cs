/*
 * Reads configured sales order lines from SAP, explodes the bill of materials for each line's
 * configuration and saves the combined result as JSON, and separately builds and checks a sample
 * configuration. loadConfiguration calls LoadCustomerConfigs, which runs RFC_READ_TABLE on VBAP
 * and turns each delimited row into a CustomerConfig. It then calls ReadConfigurableBOM for each
 * entry, merges the tagged explosion rows and passes them to json.serialize. createConfiguration
 * chains BAPI_CFG_CREATE, BAPI_CFGINST_INCOMPLETE_CHECK and BAPI_CFG_READ, feeding the created
 * root instance to the later calls. Each method that calls SAP reassigns the shared rfcDestination
 * field first.
 */
using SAP.Middleware.Connector;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using SAP_NET_App.DatabaseDownloads;
using System.Windows.Forms;

namespace SAP_NET_App.Costing
{
    class CostEstimate
    {
        /// <summary>
        /// Within this class it serves only to advance the caller's progress bar during
        /// LoadCustomerConfigs; a form is created with every CostEstimate.
        /// </summary>
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();
        /// <summary>
        /// Built from the NAME app setting; loadConfiguration hands its merged table to it under
        /// the CUSTOMER_CONFIGS key.
        /// </summary>
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private RfcDestination rfcDestination;
        
        /// <summary>
        /// Returns how many configurations were read, not how many BOM rows were saved. Results are
        /// merged in list order, and the JSON is written even when the list is empty.
        /// </summary>
        public int loadConfiguration(CustomProgressBar pb, string destinationName, int pbSections)
        {
            DataTable dtRelationsip = new DataTable();
            DataTable dt = new DataTable();
            List<CustomerConfig> confs = LoadCustomerConfigs(pb, destinationName);
            int confLoadSuccessCount = confs.Count;
            // Splits pbSections evenly across configurations as a decimal, keeping fractions: 100
            // sections over 8 configurations gives 12.5. With no configurations it is 0, which
            // avoids a division by zero.
            decimal interval = confLoadSuccessCount > 0 ? (decimal)pbSections/confLoadSuccessCount : 0;
            for (int i = 0; i < confs.Count; i++)
            {
                dt = ReadConfigurableBOM(destinationName, confs[i]);
                if (dt != null)
                {
                    // Merge appends rows and adds any columns the target lacks, so the first
                    // non-empty explosion sets the columns; all results share the STB fields plus
                    // VBELN and POS, and every column is a string.
                    dtRelationsip.Merge(dt);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("dtBOM is null ");
                }
                System.Diagnostics.Debug.WriteLine("E BOM exported: " + i);
            }
            json.serialize(dtRelationsip, "CUSTOMER_CONFIGS");
            return (confs.Count);
        }

        /// <summary>
        /// Runs one RFC_READ_TABLE query and parses each returned row into a CustomerConfig; any
        /// failure, including a malformed row, leaves through a handler below as a new Exception,
        /// so the caller gets either the full list or nothing.
        /// </summary>
        public List<CustomerConfig> LoadCustomerConfigs(CustomProgressBar pb, string destinationName)
        {
            String salesOrder, saleOrderItem, material, configuration;
            List<CustomerConfig> configList = new List<CustomerConfig>();
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);

                if (rfcDestination != null)
                {
                    RfcRepository rfcrepo = rfcDestination.Repository;

                    IRfcFunction RFCExportBOM = rfcrepo.CreateFunction("RFC_READ_TABLE");
                    RFCExportBOM.SetValue("QUERY_TABLE", "VBAP");
                    RFCExportBOM.SetValue("DELIMITER", ";");
                    RFCExportBOM.SetValue("NO_DATA", "");

                    // The FIELDS order fixes the column order in each returned line, which the
                    // split below relies on: index 0 is VBELN, 1 POSNR, 2 MATNR and 3 CUOBJ.
                    IRfcTable Fields = RFCExportBOM.GetTable("FIELDS");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "VBELN");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "POSNR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "MATNR");
                    Fields.Append();
                    Fields.SetValue("FIELDNAME", "CUOBJ");
                    // RFC_READ_TABLE joins the OPTIONS lines into one WHERE condition, so each
                    // line but the last ends with AND and all three filters must hold.
                    IRfcTable Options = RFCExportBOM.GetTable("OPTIONS");
                    Options.Append();
                    Options.SetValue("TEXT", "(MATNR LIKE 'VC%') AND ");
                    Options.Append();
                    Options.SetValue("TEXT", "(PSTYV EQ 'Z004') AND ");
                    Options.Append();
                    Options.SetValue("TEXT", "(VBELN BETWEEN '0498000000' AND '0498999999')");

                    RFCExportBOM.Invoke(rfcDestination);

                    IRfcTable results = RFCExportBOM.GetTable("DATA");
                    // Integer division spreads 100 progress points over the rows: 3 rows give 33
                    // each, 99 in total, while more than 100 rows give 0, and an empty result also
                    // gives 0.
                    int interval = results.Count > 0 ? 100 / results.Count : 0;
                    foreach (IRfcStructure row in results)
                    {
                        //Load each configuration number to the progress bar
                        dd.SetProgressBar(pb, interval, "hi");

                        // RFC_READ_TABLE returns each row as one delimited string in WA with
                        // fields padded to their width, hence the split on the DELIMITER character
                        // and the Trim on each part; a line with fewer than four parts throws
                        // IndexOutOfRangeException, which the last handler wraps.
                        string line = row.GetValue("WA").ToString();
                        string[] words = line.Split(';');
                        salesOrder = words[0].ToString().Trim();
                        saleOrderItem = words[1].ToString().Trim();
                        material = words[2].ToString().Trim();
                        configuration = words[3].ToString().Trim();

                        // The constructor receives sales order, item, material and configuration
                        // object in the order they were read from the line.
                        CustomerConfig con = new CustomerConfig(salesOrder, saleOrderItem, material, configuration);
                        interval = interval++;

                        configList.Add(con);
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
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            catch (Exception e)
            {
                throw new Exception("Error when exporting BOMs for plant 545V: " + e.Message);
            }
            return configList;
        }

        /// <summary>
        /// Explodes the BOM of one configured material for its configuration object and returns the
        /// rows tagged with that entry's sales order and item. Communication, logon and ABAP
        /// runtime errors are rethrown. Other ABAP errors and general exceptions are only logged,
        /// so the method then returns an empty table and loadConfiguration moves on to the next
        /// entry.
        /// </summary>
        public DataTable ReadConfigurableBOM(string destinationName, CustomerConfig configuration)
        {
            DataTable dtConf = new DataTable();
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository rfcrepo = rfcDestination.Repository;
                //BOM Sub-Components Endpoint
                if (rfcDestination != null)
                {
                    IRfcFunction BOMExplosion = rfcrepo.CreateFunction("CS_BOM_EXPL_MAT_V2_RFC");
                    // Only CUOBJ and MTNRV come from the entry; the other parameters are fixed
                    // literals, so every explosion uses the same settings.
                    BOMExplosion.SetValue("CAPID", "PP01");
                    BOMExplosion.SetValue("CUOBJ", configuration.Configuration);
                    // Convert.ToDateTime parses the literal with the current culture, so the day
                    // and month it yields depend on the machine's regional settings.
                    BOMExplosion.SetValue("DATUV", Convert.ToDateTime("01.04.2020"));
                    BOMExplosion.SetValue("EMENG", "1");
                    BOMExplosion.SetValue("MEHRS", "1");
                    BOMExplosion.SetValue("MTNRV", configuration.Material);
                    BOMExplosion.SetValue("STLAN", "1");
                    BOMExplosion.SetValue("WERKS", "5451");
                    BOMExplosion.Invoke(rfcDestination);

                    // The STB table is copied into string columns, then VBELN and POS are added
                    // and filled on every row so the merged output can be traced back to its sales
                    // order line.
                    IRfcTable results = BOMExplosion.GetTable("STB");
                    DataTable dtResult = GetDataTableFromRFCTable(results);
                    dtResult.Columns.Add("VBELN");
                    dtResult.Columns.Add("POS");
                    foreach (DataRow dr in dtResult.Rows)
                    {
                        dr["VBELN"] = configuration.SalesOrder;
                        dr["POS"] = configuration.SalesOrderItem;
                    }
                    // Merging into the empty dtConf copies both the schema and the rows of
                    // dtResult.
                    dtConf.Merge(dtResult);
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
                Debug.WriteLine("RfcAbapBaseException: " + e.Message.ToString());
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: " + e.Message);
            }
            return dtConf;
        }


        /// <summary>
        /// Same conversion as BOM_Maintenance.GetDataTableFromRFCTable: one string column per field
        /// and one row per RFC row, each value read through GetString.
        /// </summary>
        static public DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable dt = new DataTable();

            //Create columns headers
            for (var i = 0; i <= functionRfcTable.ElementCount - 1; i++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                dt.Columns.Add(metadata.Name);
            }
            // iterate through all rows in the RFC table
            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow newRow = dt.NewRow();

                //read all columns in row and put them in a new row
                for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                    newRow[metadata.Name] = row.GetString(metadata.Name);
                }
                dt.Rows.Add(newRow);

            }
            return dt;
        }

        /// <summary>
        /// Creates one configuration for a fixed root material from hard-coded characteristic
        /// values, asks SAP which characteristics are still incomplete, and reads the stored values
        /// back. The incomplete list and the read-back values are converted into local DataTables.
        /// </summary>
        public void createConfiguration(string destinationName, int pbSections)
        {
            DataTable dtError = new DataTable();
            DataTable dtNo_Errors_String = new DataTable();
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository rfcrepoBAPI_CFG_CREATE = rfcDestination.Repository; 
                RfcRepository rfcrepoBAPI_CFGINST_INCOMPLETE_CHECK = rfcDestination.Repository; 
                RfcRepository rfcrepoBAPI_CFG_READ = rfcDestination.Repository;

                if (rfcDestination != null)
                {
                    IRfcFunction BAPICreate = rfcrepoBAPI_CFG_CREATE.CreateFunction("BAPI_CFG_CREATE");
                    BAPICreate.SetValue("ROOT_TYPE","MARA");
                    BAPICreate.SetValue("ROOT_NAME","VC_PB_ADV_DEL_SYS" );
                    BAPICreate.SetValue("QUANTITY","1");
                    BAPICreate.SetValue("PLANT","5451");
                    BAPICreate.SetValue("DATE", Convert.ToDateTime("01.04.2020"));

                    // One instance row is loaded; its CONFIG_ID and INST_ID match those of each
                    // value row below, which is how the six characteristic values attach to this
                    // instance.
                    IRfcTable INSTANCES_TO_BE_LOADED = BAPICreate["INSTANCES_TO_BE_LOADED"].GetTable();
                    IRfcStructure INSTANCES = INSTANCES_TO_BE_LOADED.Metadata.LineType.CreateStructure();
                    INSTANCES.SetValue("CONFIG_ID", "000001");
                    INSTANCES.SetValue("INST_ID", "000001");
                    INSTANCES.SetValue("OBJ_TYPE", "MARA");
                    INSTANCES.SetValue("CLASS_TYPE", "300");
                    INSTANCES.SetValue("OBJ_KEY", "VC_PB_ADV_DEL_SYS");
                    INSTANCES.SetValue("QUANTITY", "1");
                    INSTANCES_TO_BE_LOADED.Insert(INSTANCES);

                    // Each characteristic value needs its own structure from the table's line
                    // type; the six rows differ only in CHARC and VALUE.
                    IRfcTable VALUES_TO_BE_LOADED = BAPICreate["VALUES_TO_BE_LOADED"].GetTable();
                    IRfcStructure CHARAC = VALUES_TO_BE_LOADED.Metadata.LineType.CreateStructure();

                    CHARAC.SetValue("CONFIG_ID", "000001");
                    CHARAC.SetValue("INST_ID", "000001");
                    CHARAC.SetValue("CHARC", "PB_SHIP_COUNTRY_ISO_CODE");
                    CHARAC.SetValue("VALUE", "US");
                    VALUES_TO_BE_LOADED.Insert(CHARAC);

                    IRfcStructure CHARAC1 = VALUES_TO_BE_LOADED.Metadata.LineType.CreateStructure();
                    CHARAC1.SetValue("CONFIG_ID", "000001");
                    CHARAC1.SetValue("INST_ID", "000001");
                    CHARAC1.SetValue("CHARC", "PB_SHIP_COUNTRY_NAME");
                    CHARAC1.SetValue("VALUE", "USA");
                    VALUES_TO_BE_LOADED.Insert(CHARAC1);

                    IRfcStructure CHARAC2 = VALUES_TO_BE_LOADED.Metadata.LineType.CreateStructure();
                    CHARAC2.SetValue("CONFIG_ID", "000001");
                    CHARAC2.SetValue("INST_ID", "000001");
                    CHARAC2.SetValue("CHARC", "PB_SALES_REGION");
                    CHARAC2.SetValue("VALUE", "NA");
                    VALUES_TO_BE_LOADED.Insert(CHARAC2);

                    IRfcStructure CHARAC3 = VALUES_TO_BE_LOADED.Metadata.LineType.CreateStructure();
                    CHARAC3.SetValue("CONFIG_ID", "000001");
                    CHARAC3.SetValue("INST_ID", "000001");
                    CHARAC3.SetValue("CHARC", "PB_COUNTRY_DFLT_VOLTAGE");
                    CHARAC3.SetValue("VALUE", "AA");
                    VALUES_TO_BE_LOADED.Insert(CHARAC3);

                    IRfcStructure CHARAC4 = VALUES_TO_BE_LOADED.Metadata.LineType.CreateStructure();
                    CHARAC4.SetValue("CONFIG_ID", "000001");
                    CHARAC4.SetValue("INST_ID", "000001");
                    CHARAC4.SetValue("CHARC", "PT_OFFERING_TYPES");
                    CHARAC4.SetValue("VALUE", "AC");
                    VALUES_TO_BE_LOADED.Insert(CHARAC4);

                    IRfcStructure CHARAC5 = VALUES_TO_BE_LOADED.Metadata.LineType.CreateStructure();
                    CHARAC5.SetValue("CONFIG_ID", "000001");
                    CHARAC5.SetValue("INST_ID", "000001");
                    CHARAC5.SetValue("CHARC", "PB_PROF_SERVICES");
                    CHARAC5.SetValue("VALUE", "AA");
                    VALUES_TO_BE_LOADED.Insert(CHARAC5);

                    BAPICreate.Invoke(rfcDestination);

                    // ROOT_INSTANCE is the instance id returned by the create call, and the check
                    // and the read below use it instead of the 000001 sent in the input tables.
                    string inst = BAPICreate.GetValue("ROOT_INSTANCE").ToString();

                    IRfcFunction BAPIBAPI_CFGINST_INCOMPLETE_CHECK = rfcrepoBAPI_CFGINST_INCOMPLETE_CHECK.CreateFunction("BAPI_CFGINST_INCOMPLETE_CHECK");
                    BAPIBAPI_CFGINST_INCOMPLETE_CHECK.SetValue("OBJECT_ID", "VC_PB_ADV_DEL_SYS");
                    BAPIBAPI_CFGINST_INCOMPLETE_CHECK.SetValue("INSTANCE",inst);
                    BAPIBAPI_CFGINST_INCOMPLETE_CHECK.Invoke(rfcDestination);

                    // INCOMPLETE_CHARACTS lists characteristics still lacking a required value; an
                    // empty table means none were reported.
                    IRfcTable INCOMPLETE_CHARACTS = BAPIBAPI_CFGINST_INCOMPLETE_CHECK["INCOMPLETE_CHARACTS"].GetTable();
                    dtNo_Errors_String = GetDataTableFromRFCTable(INCOMPLETE_CHARACTS);

                    IRfcFunction BAPI_CFG_READ = rfcrepoBAPI_CFG_READ.CreateFunction("BAPI_CFG_READ");
                    BAPI_CFG_READ.SetValue("OBJECT_ID", "VC_PB_ADV_DEL_SYS");
                    // A row carrying the returned instance id is inserted into INSTANCES_LOADED
                    // before the call; apart from INST_ID it matches the instance row sent to the
                    // create call.
                    IRfcTable INSTANCES_LOADED = BAPI_CFG_READ["INSTANCES_LOADED"].GetTable();
                    IRfcStructure INSTANCES_LOADED_Line = INSTANCES_LOADED.Metadata.LineType.CreateStructure();
                    INSTANCES_LOADED_Line.SetValue("CONFIG_ID", "000001");
                    INSTANCES_LOADED_Line.SetValue("INST_ID", inst);
                    INSTANCES_LOADED_Line.SetValue("OBJ_TYPE", "MARA");
                    INSTANCES_LOADED_Line.SetValue("CLASS_TYPE", "300");
                    INSTANCES_LOADED_Line.SetValue("OBJ_KEY", "VC_PB_ADV_DEL_SYS");
                    INSTANCES_LOADED_Line.SetValue("QUANTITY", "1");
                    INSTANCES_LOADED.Insert(INSTANCES_LOADED_Line);
                    BAPI_CFG_READ.Invoke(rfcDestination);
                    // VALUES_LOADED holds the characteristic values read back for the
                    // configuration.
                    IRfcTable VALUES_LOADED = BAPI_CFG_READ["VALUES_LOADED"].GetTable();
                    dtError = GetDataTableFromRFCTable(VALUES_LOADED);

                    Debug.WriteLine("done");
                }
            }
            catch (RfcCommunicationException e)
            {
                // As in ReadConfigurableBOM, only communication, logon and ABAP runtime errors
                // reach the caller; other failures are written to debug output and the method
                // returns normally.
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
                Debug.WriteLine("RfcAbapBaseException: " + e.Message.ToString());
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: " + e.Message);
            }


        }
    }
}
