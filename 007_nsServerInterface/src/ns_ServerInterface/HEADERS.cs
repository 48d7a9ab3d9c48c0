/*
 * Holds the header names used to route a request, the request-type values they may carry, and the
 * RETURN header name that IServiceResponse.result reads and writes.
 */
namespace ns_ServerInterface {
    public static class REQUEST_HEADERS
    {
        public const string     REQUEST_TYPE     = "REQUEST";
        public const string     REQUEST_PLUGIN   = "PLUGIN";
        public const string     REQUEST_CRITICAL = "CRITICAL";
    
        public static class REQUEST_TYPE_VALUE
        {
            public const string     DATABASE   = "DATABASE";
            public const string     XML        = "XML";
            public const string     FILE       = "FILE";
            public const string     INTERFACE  = "INTERFACE";
        }
    }
    
    public struct RETURN_HEADERS
    {
        public const string RETURN = "RETURN";
    }
}
