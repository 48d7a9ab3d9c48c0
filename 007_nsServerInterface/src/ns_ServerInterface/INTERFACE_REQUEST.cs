/*
 * Holds the METHOD key name used with interface requests.
 */
using System.Xml.Serialization;

namespace ns_ServerInterface
{
    public static class INTERFACE_REQUEST
    {
        public const string METHOD = "METHOD";
    }
}
