/*
 * Wraps one DocType as a download job: export writes its description to the debug output, then
 * raises CustomEvent with this job as sender and empty arguments.
 */
using SAP_NET_App.DatabaseDownloads;
using System;

namespace SAP_NET_App
{
    public class CustomBackgroundJob
    {
        public DocType dic;

        public event EventHandler CustomEvent;

        public CustomBackgroundJob(DocType di)
        {
            dic = di;
        }

        public DocType GetDownloadItem()
        {
            return dic;
        }

        public void export()
        {
            System.Diagnostics.Debug.WriteLine("export:" + dic.Description);

            //Raise event
            OnEvent();
        }

        private void OnEvent()
        {

            // With no subscribers the event is null, so raising it without this check would throw.
            if (CustomEvent != null)
            {
                CustomEvent(this, EventArgs.Empty);
            }
        }

    }
}
