/*
 * Exports the source text of SAP dependencies whose KNNAM starts with one of twelve prefixes.
 * readAll first has LoadDependencies fill the public dt with matching names from CUKB through
 * RFC_READ_TABLE. It then calls ReadConfiguration for each name, which runs CARD_DEPENDENCY_READ
 * and turns the SOURCE table into a DataTable tagged with that name. The results are merged into
 * one table, with progress reported to bw after each name, and handed to json.serialize under
 * DEPENDENCIES.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using SAP.Middleware.Connector;
using System.Data;


namespace SAP_NET_App
{
    class ReadDependenciesCode : SAPConnectorInterface
    {
        private RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();
        /// <summary>
        /// Carries the dependency names from LoadDependencies to the loop in readAll. It is public
        /// and is cleared on each load.
        /// </summary>
        public DataTable dt = new DataTable();

        public ReadDependenciesCode(BackgroundWorker worker)
        {
            this.bw = worker;
        }

        /// <summary>
        /// A failure in LoadDependencies propagates, as do communication, logon and ABAP runtime
        /// errors from ReadConfiguration. Other errors for one name only leave its source out.
        /// </summary>
        public void readAll(CustomProgressBar pb, string destinationName, int pbSections)
        {
            DataTable dtBOM = new DataTable();
            DataTable dtBOMcurrent = new DataTable();

            // Must run before the loop, which walks dt.
            LoadDependencies(destinationName);


            int iTotalParts = dt.Rows.Count;
            // pbSections 20 and 8 names give 2.5 per name, reported as 2, 5, 8, 10 and so on up to
            // 20, with halves rounding to even.
            decimal fraction = iTotalParts > 0 ? (decimal)pbSections / iTotalParts : 0;
            decimal temp = fraction;

            foreach (System.Data.DataRow row in dt.Rows)
            {
                // row[0] is KNNAM, the only column LoadDependencies declares.
                dtBOM = ReadConfiguration(destinationName, row[0].ToString());

                if (dtBOM != null)
                {
                    // Merge adds the columns of the first non-empty result to dtBOMcurrent, which
                    // starts with no columns.
                    dtBOMcurrent.Merge(dtBOM);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("dtBOM is null ");
                }
                bw.ReportProgress(Convert.ToInt32(temp));
                temp += fraction;
            }
            json.serialize(dtBOMcurrent, "DEPENDENCIES");

        }

        /// <summary>
        /// Replaces the contents of dt with every CUKB KNNAM matching the conditions below. When no
        /// destination is found, dt keeps just its column and no rows.
        /// </summary>
        private void LoadDependencies(string destinationName)
        {
            int index = 0;
            // Clears earlier names, so repeated readAll calls do not pile up duplicates.
            dt.Reset();
            dt.Columns.Add("KNNAM");

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository repo = rfcDestination.Repository;
                    IRfcFunction oFunction = repo.CreateFunction("RFC_READ_TABLE");
                    oFunction.SetValue("QUERY_TABLE", "CUKB");
                    oFunction.SetValue("DELIMITER", ";");
                    oFunction.SetValue("NO_DATA", "");
                    IRfcTable targetFields = oFunction.GetTable("FIELDS");

                    targetFields.Append();
                    targetFields.SetValue("FIELDNAME", "KNNAM");

                    IRfcTable options = oFunction.GetTable("OPTIONS");

                    // '#' is declared as the escape character, so '#_' matches a literal
                    // underscore rather than any single character: CYC_A matches and CYCXA does
                    // not. Every line but the last ends in OR because the lines form one WHERE
                    // clause.
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'CYC#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'BTS#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'PPS#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'FSS#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'ELE#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'GTR#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'FBR#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'RR#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'PRG#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'PB#_%' ESCAPE '#' OR ");
                    options.Append();
                    options.SetValue("TEXT", "KNNAM LIKE 'TOO#_%' ESCAPE '#' OR ");
                    options.Append();
                    // The last condition has no trailing OR, so adding a prefix means adding OR to
                    // the line before it.
                    options.SetValue("TEXT", "KNNAM LIKE 'ETR#_%' ESCAPE '#'");
                    oFunction.Invoke(rfcDestination);

                    IRfcTable targetTable = oFunction.GetTable("DATA");

                    foreach (IRfcStructure row in targetTable)
                    {
                        string strData = row.GetValue("WA").ToString();
                        string[] values = strData.Split(';');
                        DataRow newRow = dt.NewRow();
                        // Only values[0] is read, because KNNAM is the only field requested.
                        newRow["KNNAM"] = values[0].ToString().Trim();

                        dt.Rows.Add(newRow);
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Get all disassembled parts (ZPT_DISASS_PARTS) error: " + ex.Message);
            }
        }


        /// <summary>
        /// Returns the dependency's SOURCE lines with a DEPENDENCY column holding the name. The
        /// table is empty when no destination is found or when one of the two logging catches below
        /// is hit.
        /// </summary>
        public DataTable ReadConfiguration(string destinationName, string dependency)
        {
            DataTable outputTable = new DataTable();

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository repo = rfcDestination.Repository;
                if (rfcDestination != null)
                {
                    IRfcFunction oFunction = repo.CreateFunction("CARD_DEPENDENCY_READ");

                    oFunction.SetValue("DEPENDENCY", dependency);
                    // The date goes in as a dd.MM.yyyy string, not as a DateTime.
                    oFunction.SetValue("DATE", DateTime.Now.ToString("dd.MM.yyyy"));
                    oFunction.SetValue("FL_WITH_SOURCE", "X");




                    oFunction.Invoke(rfcDestination);

                    IRfcTable targetTable = oFunction.GetTable("SOURCE");
                    DataTable dtTemp = GetDataTableFromRFCTable(targetTable);

                    // Added after the conversion, so it is the last column, and every row of this
                    // dependency gets the same name.
                    dtTemp.Columns.Add("DEPENDENCY");

                    foreach (DataRow row in dtTemp.Rows)
                    {
                        row["DEPENDENCY"] = dependency;
                    }

                    // Reached only after tagging completes, so an exception earlier in the method
                    // leaves outputTable empty.
                    outputTable.Merge(dtTemp);
                    

                }
            }
            catch (RfcCommunicationException e)
            {
                // These three catches rethrow and end readAll.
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
                // This catch and the next only write to the debug output, so the loop in readAll
                // continues with the next name.
                System.Diagnostics.Debug.WriteLine("RfcAbapBaseException: " + e.ErrorCode.ToString());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Exception: " + ex.Message);
            }
            return outputTable;
        }


        /// <summary>
        /// Same conversion as the one in ReadConfiguration: string columns named from the field
        /// metadata, values read through GetString, and one DataRow per RFC row.
        /// </summary>
        public static DataTable GetDataTableFromRFCTable(IRfcTable functionRfcTable)
        {
            DataTable table = new DataTable();
            for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
            {
                RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                table.Columns.Add(metadata.Name);
            }

            foreach (IRfcStructure row in functionRfcTable)
            {
                DataRow dr = table.NewRow();
                for (int i = 0; i <= functionRfcTable.ElementCount - 1; i++)
                {
                    RfcElementMetadata metadata = functionRfcTable.GetElementMetadata(i);
                    dr[metadata.Name] = row.GetString(metadata.Name);
                }
                table.Rows.Add(dr);
            }

            return table;
        }
    }
}
