using System;
using SAP.Middleware.Connector;
using System.Configuration;

namespace SAP_NET_App.TestDataPR
{
    //Posts an activity allocation as transaction KB21N does
    class CaptureLaborKB21N
    {
        private string destinationName = ConfigurationManager.AppSettings["NAME"];
        private RfcDestination rfcDestination;

        /// <summary>
        /// Posts one hour of activity type LABOR from the sending cost center to the WBS element,
        /// dated today, commits it, and returns DOC_NO. There is no catch, so every RFC error
        /// reaches the caller.
        /// </summary>
        public string captureLabor()
        {
            rfcDestination = RfcDestinationManager.GetDestination(destinationName);
            RfcRepository repo = rfcDestination.Repository;

            IRfcFunction post = repo.CreateFunction("BAPI_ACC_ACTIVITY_ALLOC_POST");
            IRfcFunction bapiCommit = repo.CreateFunction("BAPI_TRANSACTION_COMMIT");
            bapiCommit.SetValue("WAIT", "X");

            IRfcStructure header = post.GetStructure("DOC_HEADER");
            header.SetValue("CO_AREA", "0545");
            header.SetValue("DOCDATE", DateTime.Now.ToString("yyyy-MM-dd"));
            header.SetValue("POSTGDATE", DateTime.Now.ToString("yyyy-MM-dd"));
            header.SetValue("USERNAME", "USER01");

            IRfcTable items = post.GetTable("DOC_ITEMS");
            items.Append();
            items.SetValue("SEND_CCTR", "5451100");
            items.SetValue("ACTTYPE", "LABOR");
            items.SetValue("ACTVTY_QTY", "1");
            items.SetValue("ACTIVITYUN", "H");
            items.SetValue("REC_WBS_EL", "K-00108-0010");

            // The stateful context keeps the post and the commit in one session, so the commit
            // applies to this posting. Ending it in finally releases the session even when Invoke
            // throws.
            RfcSessionManager.BeginContext(rfcDestination);
            try
            {
                post.Invoke(rfcDestination);
                bapiCommit.Invoke(rfcDestination);
                return post.GetValue("DOC_NO").ToString();
            }
            finally
            {
                RfcSessionManager.EndContext(rfcDestination);
            }
        }
    }
}
