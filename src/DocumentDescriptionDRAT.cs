/*
 * Reads six fields of SAP table DRAT through RFC_READ_TABLE, limited to rows whose DOKAR is P15 or
 * P16, and turns each returned delimited row into a DataRow. The filled DataTable is passed to
 * Json.serialize under the name DRAT. Progress is reported to the BackgroundWorker once per row,
 * and the row count is returned. A null destination yields 0 without serializing, and any failure
 * is rethrown as a new Exception that carries only the original message.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Windows.Forms;

namespace SAP_NET_App
{
    class DocumentDescriptionDRAT : SAPConnectorInterface
    {
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        private Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        private DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public DocumentDescriptionDRAT(BackgroundWorker worker)
        {
            bw = worker;
        }

        public int GetDocumentDescription(CustomProgressBar pb, string destinationName, int pbSections)
        {
            int counter = 0;
            // Reset clears columns too, so the six Add calls below start from an empty schema on
            // every call.
            dt.Reset();

            // define the column headings:
            dt.Columns.Add(@"DOKAR");
            dt.Columns.Add(@"DOKNR");
            dt.Columns.Add(@"DOKVR");
            dt.Columns.Add(@"DOKTL");
            dt.Columns.Add(@"LANGU");
            dt.Columns.Add(@"DKTXT");

            try
            {
                RfcRepository repo;
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    repo = rfcDestination.Repository;
                    IRfcFunction iRfcFunction = repo.CreateFunction("RFC_READ_TABLE");
                    iRfcFunction.SetValue("QUERY_TABLE", @"DRAT");

                    iRfcFunction.SetValue("DELIMITER", ";");
                    iRfcFunction.SetValue("NO_DATA", "");
                    // The order of these FIELDNAME entries sets the order of values in each WA
                    // string, so it must match the parts indices used in the loop.
                    IRfcTable fields = iRfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"DOKAR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"DOKNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"DOKVR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"DOKTL");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"LANGU");
                    fields.Append();
                    fields.SetValue("FIELDNAME", @"DKTXT");

                    // Restriction WHERE
                    IRfcTable options = iRfcFunction.GetTable("OPTIONS");
                    options.Append();
                    // OPTIONS holds the WHERE clause text that the remote function applies before
                    // returning rows.
                    options.SetValue("TEXT", @"DOKAR EQ 'P15' OR DOKAR EQ 'P16'");

                    iRfcFunction.Invoke(rfcDestination);

                    IRfcTable data = iRfcFunction.GetTable("DATA");

                    int count = data.Count;
                    // Progress step per row; with pbSections 100 and 4 rows the reports are 25,
                    // 50, 75, 100.
                    Decimal sections = count > 0 ? pbSections / (Decimal)count : 0;
                    Decimal cur = sections;

                    foreach (IRfcStructure row in data)
                    {
                        string whole_data = row.GetValue("WA").ToString();

                        string[] parts = whole_data.Split(';');
                        DataRow r = dt.NewRow();

                        // Trim strips the blank padding that fixed-width field values carry inside
                        // the WA string.
                        r[@"DOKAR"] = parts[0].ToString().Trim(); 
                        r[@"DOKNR"] = parts[1].ToString().Trim();
                        r[@"DOKVR"] = parts[2].ToString().Trim();
                        r[@"DOKTL"] = parts[3].ToString().Trim();
                        r[@"LANGU"] = parts[4].ToString().Trim();
                        r[@"DKTXT"] = parts[5].ToString().Trim();

                        dt.Rows.Add(r);
                        counter++;

                        bw.ReportProgress(Convert.ToInt32(cur));
                        cur += sections;
                    }

                    // Serializing happens only after all rows are added, so a failure partway
                    // through the loop produces no output.
                    json.serialize(dt, "DRAT");

                }
            }
            catch (Exception e)
            {
                throw new Exception(@"Get document desciption (DRAT) error: " + e.Message);
            }

            return (counter);
        }

    }
}
