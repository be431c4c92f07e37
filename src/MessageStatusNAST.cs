/*
 * Downloads the NAST rows whose USNAM equals a fixed value, eleven columns, through RFC_READ_TABLE
 * and serializes them as NAST. Unlike the other downloads here, the destination name is not a
 * parameter. It is read from the AppSettings "NAME" key, the same key the Json helper is built
 * with. Progress goes to the BackgroundWorker after each row.
 */
using SAP.Middleware.Connector;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;

namespace SAP_NET_App
{
    class MessageStatusNAST : SAPConnectorInterface
    {
        RfcDestination rfcDestination = null;
        public BackgroundWorker bw;
        /// <summary>
        /// Read once per instance when the field initializers run; loadMessages looks up the SAP
        /// destination with it.
        /// </summary>
        String destinationName = ConfigurationManager.AppSettings["NAME"];
        Json json = new Json(ConfigurationManager.AppSettings["NAME"]);
        /// <summary>
        /// Reset at the start of each loadMessages call, so the instance can be reused.
        /// </summary>
        DataTable dt = new DataTable();
        public DatabaseDownloadForm dd = new DatabaseDownloadForm();

        public MessageStatusNAST(BackgroundWorker worker)
        {
            bw = worker;
        }// main constructor

        /// <summary>
        /// Gives no result back: the caller learns of problems only through the exception, and the
        /// rows only through the serialized output. pb is not read.
        /// </summary>
        public void loadMessages(CustomProgressBar pb, Int32 pbSections)
        {
            Int32 x = 0;
            // Reset clears the rows and the columns before the columns are added again.
            dt.Reset();
            dt.Columns.Add("KAPPL");
            dt.Columns.Add("OBJKY");
            dt.Columns.Add("KSCHL");
            dt.Columns.Add("SPRAS");
            dt.Columns.Add("PARNR");
            dt.Columns.Add("ERDAT");
            dt.Columns.Add("ERUHR");
            dt.Columns.Add("DATVR");
            dt.Columns.Add("UHRVR");
            dt.Columns.Add("USNAM");
            dt.Columns.Add("VSTAT");
            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                if (rfcDestination != null)
                {
                    RfcRepository rfcrepo = rfcDestination.Repository;
                    IRfcFunction rfcFunction = rfcrepo.CreateFunction("RFC_READ_TABLE");
                    rfcFunction.SetValue("QUERY_TABLE", "NAST");
                    rfcFunction.SetValue("DELIMITER", ";");
                    rfcFunction.SetValue("NO_DATA", "");
                    IRfcTable fields = rfcFunction.GetTable("FIELDS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KAPPL");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "OBJKY");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "KSCHL");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "SPRAS");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "PARNR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ERDAT");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "ERUHR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "DATVR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "UHRVR");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "USNAM");
                    fields.Append();
                    fields.SetValue("FIELDNAME", "VSTAT");
                    IRfcTable option = rfcFunction.GetTable("OPTIONS");
                    option.Append();
                    // The filter compares USNAM with this literal exactly, so only that user's
                    // rows are returned.
                    option.SetValue("TEXT", "USNAM EQ 'USER01'");
                    rfcFunction.Invoke(rfcDestination);
                    IRfcTable materialTable = rfcFunction.GetTable("DATA");
                    Int32 y = materialTable.Count;
                    // Spreads pbSections over the returned rows: 20 sections over 80 rows give
                    // 0.25 per row. With zero rows the step is 0, which avoids a division by zero.
                    decimal pbStep = y > 0 ? (decimal)pbSections / y : 0;
                    decimal pbValue = pbStep;
                    foreach (IRfcStructure line in materialTable)
                    {
                        String tempLine = line.GetValue("WA").ToString();
                        String[] splitLine = tempLine.Split(';');
                        DataRow dr = dt.NewRow();
                        // Here every value is trimmed, unlike the MARC downloads, and the
                        // positions follow the FIELDS order above.
                        dr["KAPPL"] = splitLine[0].ToString().Trim();
                        dr["OBJKY"] = splitLine[1].ToString().Trim();
                        dr["KSCHL"] = splitLine[2].ToString().Trim();
                        dr["SPRAS"] = splitLine[3].ToString().Trim();
                        dr["PARNR"] = splitLine[4].ToString().Trim();
                        dr["ERDAT"] = splitLine[5].ToString().Trim();
                        dr["ERUHR"] = splitLine[6].ToString().Trim();
                        dr["DATVR"] = splitLine[7].ToString().Trim();
                        dr["UHRVR"] = splitLine[8].ToString().Trim();
                        dr["USNAM"] = splitLine[9].ToString().Trim();
                        dr["VSTAT"] = splitLine[10].ToString().Trim();
                        dt.Rows.Add(dr);
                        x++;
                        bw.ReportProgress(Convert.ToInt32(pbValue));
                        pbValue += pbStep;
                    }
                    // Written only after all rows have been added and only when the destination
                    // was found.
                    json.serialize(dt, "NAST");
                }
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as a plain Exception whose generic prefix does not
                // name the NAST table; only the original message is kept.
                throw new Exception("Download error: " + ex.Message);
            }
        }// loadMessages
    }// MessageStatusNAST
}// SAP_NET_App
