using System;
using System.Data;
using SAP.Middleware.Connector;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using System.Security.Principal;
using Newtonsoft.Json;

//Class to serialize SAP metadata to json database
class Json
{
    //variable to hold the SAP machine's name
    private string env;

    //set machine's name when opening database
    public Json(string environment) {
        env = environment;
    }

    //Write metadata in json format to a file
    public void serialize(DataTable table, string filename)
    {
        string json = String.Empty;

        //json path: DIRECTORY setting from app.config + `machine's name`
        string path = ConfigurationManager.AppSettings["DIRECTORY"] + @"\" + env + @"\";

        json = JsonConvert.SerializeObject(table);
        Console.Write(json);

        if (!Directory.Exists(path))
        {
            // Also creates any missing parent folders.
            Directory.CreateDirectory(path);
        }

        File.WriteAllText(path + filename + ".json", json);
    }
}
