/*
 * Asks the backend for the available plant quantity of one material against a sales order item by
 * calling BAPI_MATERIAL_AVAILABILITY, and returns the AV_QTY_PLT export as a string.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using SAP.Middleware.Connector;

namespace SAP_NET_App.TestDataPR
{
    class MaterialAvailability
    {
        RfcDestination rfcDestination;
        public BackgroundWorker bw;
        string destinationName = ConfigurationManager.AppSettings["NAME"];

        public MaterialAvailability(BackgroundWorker worker)
        {
            bw = worker;
        }

        /// <summary>
        /// Every failure is rethrown as a plain Exception with the original message, including a
        /// soItem that is not a whole number and so fails Int32.Parse. The message text depends on
        /// which exception type was caught.
        /// </summary>
        public string GetMaterialAvailability(string plant, string material, string unit, string salesOrder, string soItem, string soIndicator)
        {
            string result = "";

            try
            {
                rfcDestination = RfcDestinationManager.GetDestination(destinationName);
                RfcRepository rfcRepository = rfcDestination.Repository;

                if (rfcDestination != null)
                {
                    IRfcFunction ZBAPI_STOCK_TOTAL = rfcRepository.CreateFunction("BAPI_MATERIAL_AVAILABILITY");

                    ZBAPI_STOCK_TOTAL.SetValue("PLANT", plant);
                    ZBAPI_STOCK_TOTAL.SetValue("MATERIAL", material);
                    ZBAPI_STOCK_TOTAL.SetValue("UNIT", unit);
                    // The sales order gets a leading zero, the same form the read queries use for
                    // VBELN. soItem is passed as an integer, so 0010 becomes 10.
                    ZBAPI_STOCK_TOTAL.SetValue("DOC_NUMBER", "0"+salesOrder);
                    ZBAPI_STOCK_TOTAL.SetValue("ITM_NUMBER", Int32.Parse(soItem));
                    ZBAPI_STOCK_TOTAL.SetValue("STOCK_IND", soIndicator);

                    ZBAPI_STOCK_TOTAL.Invoke(rfcDestination);

                    // Only AV_QTY_PLT is read; the BAPI's other export values are ignored.
                    result = ZBAPI_STOCK_TOTAL.GetValue("AV_QTY_PLT").ToString();

                    Debug.WriteLine("Qty.:"+result);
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
                Debug.WriteLine("RfcAbapBaseException: " + e.ErrorCode.ToString());
                throw new Exception("Error when reading the material availability: " + e.Message);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: " + e.Message);
                throw new Exception("Error when reading the material availability: " + e.Message);
            }

            return result;
        }
    }
}
