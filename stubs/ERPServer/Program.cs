// Starts the ERP server stand-in (Host.cs) with its own folder as the working folder, until stopped (Ctrl+C).
using System;
using System.Threading;
using ns_ServerInterface;

namespace ERPServer
{
    static class Program
    {
        static void Main()
        {
            new Host( AppDomain.CurrentDomain.BaseDirectory ).start();
            Console.WriteLine( "ERP server stand-in at " + Host.PREFIX + ", working folder " + IServiceRequest.WorkingFolder );
            Thread.Sleep( Timeout.Infinite );
        }
    }
}
