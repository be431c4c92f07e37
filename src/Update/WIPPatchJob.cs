/*
 * Declares enums for update job kinds and for three hash algorithms.
 */
using System.IO;
using System.Windows.Forms;
using File = System.IO.File;

namespace SAP_NET_App.Update
{
    public enum JobType
    {
        UPDATE,
        ADD,
        REMOVE
    }

    enum HashType
    {
        MD5,
        SHA1,
        SHA512
    }
}
