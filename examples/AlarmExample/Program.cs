// An alarm through ns_Alarma: a temperature is watched against its set point with both deltas enabled; it goes
// above the set point for a while and comes back, and the alarm task e-mails each change through an SMTP server.
// Usage: AlarmExample.exe [smtp host] [smtp port]   (127.0.0.1 2525: python3 -m aiosmtpd -n -l 127.0.0.1:2525)
using System;
using System.Threading;
using ns_Alarma;
using ns_Email;

namespace AlarmExample
{
    static class Program
    {
        static void Main( string[] args )
        {
            Email.Config email = new Email.Config
            {
                m_strHost = args.Length > 0 ? args[0] : "127.0.0.1",
                m_nPort = args.Length > 1 ? int.Parse( args[1] ) : 2525,
                m_strFrom = "uscator@localhost",
                m_strTo = "operator@localhost",
                m_strSubject = "Alarma uscator"
            };
            Alarma alarma = new Alarma( new Alarma.Config
            {
                m_strNume = "Temperatura",
                m_nTimpDeclansare = 2, m_nTimpRevenire = 1,
                m_fDeltaPlus = 3, m_bDeltaPlusEnabled = true,
                m_fDeltaMinus = 3, m_bDeltaMinusEnabled = true
            } );

            Alarme alarme = new Alarme( email );
            alarme.add( alarma );
            alarme.enabled = true;
            alarme.start();

            // set point 60: the temperature rises to 66 for 5 s (trigger time 2 s), then comes back (return time 1 s)
            double[] afTemperatura = { 60, 60.5, 66, 66, 66, 66, 66, 61, 60, 60, 60 };
            for ( int i = 0; i < afTemperatura.Length; i++ )
            {
                alarma.parametri( afTemperatura[i], 60 );
                Thread.Sleep( 1000 );
                Console.WriteLine( "{0,2} s  temperature {1,5:0.0}  set point 60.0  {2}", i + 1, afTemperatura[i], alarma.is_alarma ? "ALARMA" : "OK" );
            }

            Console.WriteLine( alarme.error ? "sending the last e-mail failed" : "e-mails sent" );
            alarme.stop();
        }
    }
}
