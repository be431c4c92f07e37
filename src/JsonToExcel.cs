/*
 * Turns a JSON table into a spreadsheet: it deserializes the file text to a DataTable, loads it
 * with a header row at A1 of a sheet named after the file, then saves the workbook beside the JSON
 * file.
 */
using System;
using System.Windows;
using System.Configuration;
using Newtonsoft.Json.Linq;
using System.Data;
using System.IO;
using Newtonsoft.Json;
using OfficeOpenXml;

namespace SAP_NET_App
{
    class JsonToExcel
    {
        /// <summary>
        /// Ends in a backslash so a bare file name can be appended directly; built once per
        /// instance from the DIRECTORY setting followed by the NAME setting.
        /// </summary>
        string path = ConfigurationManager.AppSettings["DIRECTORY"] + @"\" + ConfigurationManager.AppSettings["NAME"] + @"\";
       
        //Writes the table of path\file.json to the workbook path\file.xlsx
        public void createExcel(String file)
        {
            DataTable table = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(path + file + ".json"));
            using (ExcelPackage package = new ExcelPackage())
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Add(file);
                sheet.Cells["A1"].LoadFromDataTable(table, true);
                package.SaveAs(new FileInfo(path + file + ".xlsx"));
            }
        }
    }

}
