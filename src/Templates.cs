/*
 * Builds the source text of a new download class as one string. It starts with a block comment
 * holding the document type's description, file name and ident, followed by the usual using
 * directives. Next comes a class named after FileName that derives from SAPConnectorInterface,
 * with the same fields and BackgroundWorker constructor as the download classes. It ends with a
 * method skeleton whose try body is blank and whose catch rethrows with a Download error prefix.
 */
using System;

namespace SAP_NET_App
{
    public class Templates
    {
        public string getRFC_READ_TABLE_Template(DatabaseDownloads.DocType di)
        {

            // Every emitted line ends in \n and carries no indentation, which is why the output
            // includes a line telling the reader to reformat it.
            string v_result = "/*" + di.Description + "\n";
            v_result = v_result + di.FileName + "\n";
            v_result = v_result + di.Ident + "*/\n";

            v_result = v_result + "\n";

            v_result = v_result + "//1. Format document with CTRL D,E\n";

            v_result = v_result + "\n";

            v_result = v_result + "using System;\n";
            v_result = v_result + "using System.Collections;\n";
            v_result = v_result + "using System.Collections.Generic;\n";
            v_result = v_result + "using System.ComponentModel;\n";
            v_result = v_result + "using System.Configuration;\n";
            v_result = v_result + "using System.Data;\n";
            v_result = v_result + "using System.Linq;\n";
            v_result = v_result + "using System.Text;\n";
            v_result = v_result + "using SAP.Middleware.Connector;\n";

            v_result = v_result + "\n";

            v_result = v_result + "namespace SAP_NET_App\n";

            v_result = v_result + "{\n";

            v_result = v_result + "class " + di.FileName + " : SAPConnectorInterface\n";

            v_result = v_result + "{\n";

            v_result = v_result + "private string destinationName = ConfigurationManager.AppSettings[\"NAME\"];\n";
            v_result = v_result + "private RfcDestination rfcDestination;\n";
            v_result = v_result + "private Json json = new Json(ConfigurationManager.AppSettings[\"NAME\"]);\n";
            v_result = v_result + "private DataTable dt = new DataTable();\n";
            v_result = v_result + "public DatabaseDownloadForm dd = new DatabaseDownloadForm();\n";
            v_result = v_result + "public BackgroundWorker bw;\n";
            v_result = v_result + "public " + di.FileName + "(BackgroundWorker worker)\n";
            v_result = v_result + "{\n";
            v_result = v_result + "bw = worker;\n";
            v_result = v_result + "}\n";

            v_result = v_result + "public void xxx(CustomProgressBar pb, int pbSections)\n";

            v_result = v_result + "{\n";

            v_result = v_result + "int rowsExported = 0;\n";

            // The emitted method calls dt.Clear, which removes rows but keeps columns, unlike the
            // Reset calls in the download classes.
            v_result = v_result + "dt.Clear();\n";


            v_result = v_result + "dt.Columns.Add(\"\");\n";

            v_result = v_result + "try\n";

            v_result = v_result + "{\n";

            v_result = v_result + "\n";

            v_result = v_result + "\n";

            v_result = v_result + "\n";

            v_result = v_result + "\n";

            v_result = v_result + "\n";

            v_result = v_result + "\n";

            v_result = v_result + "}\n";

            v_result = v_result + "catch (Exception ex)\n";

            v_result = v_result + "{\n";

            v_result = v_result + "throw new Exception(\"Download error: \" + ex.Message);\n";

            v_result = v_result + "}\n";

            // These three braces close the method, the class and the namespace, in that order.
            v_result = v_result + "}\n";

            v_result = v_result + "}\n";

            v_result = v_result + "}\n";

            return v_result;

        }

    }
}
