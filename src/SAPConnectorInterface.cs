namespace SAP_NET_App
{
    //Common type of the classes that download SAP data
    interface SAPConnectorInterface
    {
    }
}
