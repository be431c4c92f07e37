using System;
using System.Windows;
using System.Configuration;
using Newtonsoft.Json.Linq;

namespace SAP_NET_App
{
    class JsonToExcel
    {
        string path = ConfigurationManager.AppSettings["DIRECTORY"] + @"\" + ConfigurationManager.AppSettings["NAME"] + @"\";
       
        public void createExcel(String file)
        {

        }
    }

}
