/*
 * Client-side proxy of the server Interface: each method passes its own MethodBase to a shared
 * InterfaceClient that has no plugin, so the server receives the method's name.
 */
using System.Reflection;
using ns_ServerInterface;

namespace ns_InterfaceClient
{
    public class InterfaceServer : Interface
    {
        InterfaceClient m_interfaceClient;
        public InterfaceServer() { m_interfaceClient = new InterfaceClient(null); }

        public void test()
        {
            m_interfaceClient.invoke(System.Reflection.MethodBase.GetCurrentMethod());
        }

        public bool backup()
        {
            // The result is unboxed to bool, so a null or non-bool reply throws.
            return (bool)m_interfaceClient.invoke(System.Reflection.MethodBase.GetCurrentMethod());
        }
    }
}
