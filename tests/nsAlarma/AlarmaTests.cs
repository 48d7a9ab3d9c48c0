/*
 * Tests an alarm that compares an actual value with a set point, and the Alarme loop that mails a
 * notice when alarms change, against a small SMTP server on the loopback interface. The state
 * tests call the private alarma_task once per tick through reflection, so each pass is
 * deterministic, and they sleep just over a second where a trigger or return time must pass. The
 * mail tests instead start Alarme's own loop and poll the server's queue with wait_until, and each
 * uses its own port so the two servers do not clash.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ns_Alarma;
using ns_Email;
using Xunit;

namespace Tests.nsAlarma
{
    // A tiny SMTP server: keeps each mail it takes; while m_bRefuse is set it refuses the recipient.
    class SmtpListener : IDisposable
    {
        /// <summary>
        /// Each entry is the DATA body, with lines joined by "\n" and without the closing "." line;
        /// a concurrent queue is used because the session thread adds mails while the test thread
        /// reads them.
        /// </summary>
        public readonly ConcurrentQueue<string> m_mails = new ConcurrentQueue<string>();
        /// <summary>
        /// Set by the test thread and read by the session thread, hence volatile.
        /// </summary>
        public volatile bool m_bRefuse;
        private readonly TcpListener m_listener;

        public SmtpListener( int nPort )
        {
            m_listener = new TcpListener( IPAddress.Loopback, nPort );
            m_listener.Start();
            // Sessions are served one after another on a background thread; once Dispose stops the
            // listener, AcceptTcpClient throws and the empty catch ends the thread.
            new Thread( () =>
            {
                try { for ( ;; ) session( m_listener.AcceptTcpClient() ); }
                catch ( Exception ) { }
            } ) { IsBackground = true }.Start();
        }

        private void session( TcpClient client )
        {
            using ( client )
            using ( var reader = new StreamReader( client.GetStream() ) )
            using ( var writer = new StreamWriter( client.GetStream() ) { NewLine = "\r\n", AutoFlush = true } )
            {
                // The client waits for the 220 greeting before it sends any command.
                writer.WriteLine( "220 test" );
                for ( string strLine; ( strLine = reader.ReadLine() ) != null; )
                {
                    string strCmd = strLine.ToUpperInvariant();
                    // While refusing, only RCPT gets 550; every command other than DATA and QUIT
                    // is answered 250.
                    if ( strCmd.StartsWith( "RCPT" ) && m_bRefuse ) writer.WriteLine( "550 no such user" );
                    else if ( strCmd.StartsWith( "DATA" ) )
                    {
                        writer.WriteLine( "354 go on" );
                        string strMail = "";
                        for ( string strData; ( strData = reader.ReadLine() ) != "."; ) strMail += strData + "\n";
                        m_mails.Enqueue( strMail );
                        writer.WriteLine( "250 queued" );
                    }
                    else if ( strCmd.StartsWith( "QUIT" ) ) { writer.WriteLine( "221 bye" ); break; }
                    else writer.WriteLine( "250 ok" );
                }
            }
        }

        public void Dispose()
        {
            m_listener.Stop();
        }
    }

    public class AlarmaTests
    {
        // one pass of the alarm task over the alarm (Alarme runs it each second)
        static void tick( Alarma alarma )
        {
            // alarma_task is non-public, so it is found and invoked through reflection.
            typeof( Alarma ).GetMethod( "alarma_task", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( alarma, null );
        }

        static Alarma alarma( string strNume, int nTimpDeclansare, int nTimpRevenire, bool bDeltaMinus = true )
        {
            // Both deltas are 2; the lower one can be switched off to test a one-sided bound.
            return new Alarma( new Alarma.Config
            {
                m_strNume = strNume, m_nTimpDeclansare = nTimpDeclansare, m_nTimpRevenire = nTimpRevenire,
                m_fDeltaPlus = 2, m_bDeltaPlusEnabled = true, m_fDeltaMinus = 2, m_bDeltaMinusEnabled = bDeltaMinus
            } ) { enabled = true };
        }

        static void wait_until( Func<bool> condition )
        {
            // Polls up to 300 times at 10 ms, about 3 s, then asserts once more so that a timeout
            // fails the test.
            for ( int i = 0; i < 300 && !condition(); i++ ) Thread.Sleep( 10 );
            Assert.True( condition() );
        }

        [Fact]
        public void an_alarm_goes_on_after_the_trigger_time_outside_the_deltas_and_off_after_the_return_time()
        {
            // 62.5 is 2.5 above 60, outside delta 2, but the first tick does not alarm because the
            // 1 s trigger time has not yet passed.
            Alarma a = alarma( "T", 1, 1 );
            a.parametri( 62.5, 60 );
            tick( a );
            Assert.False( a.is_alarma );

            Thread.Sleep( 1100 );
            tick( a );
            Assert.True( a.is_alarma );

            // 61.5 is back within the delta, yet the alarm holds until the 1 s return time has
            // elapsed.
            a.parametri( 61.5, 60 );
            tick( a );
            Assert.True( a.is_alarma );

            Thread.Sleep( 1100 );
            tick( a );
            Assert.False( a.is_alarma );
        }

        [Fact]
        public void each_enabled_delta_bounds_the_value_strictly()
        {
            // With zero times each tick reacts at once: 58 is exactly 60 − 2 and alarms, while
            // 58.1 does not, so the bound is strict.
            Alarma a = alarma( "T", 0, 0 );
            a.parametri( 58, 60 );
            tick( a );
            Assert.True( a.is_alarma );
            a.parametri( 58.1, 60 );
            tick( a );
            Assert.False( a.is_alarma );

            // With the lower delta off, 10 is far below 60 without alarming, while 62 = 60 + 2
            // still alarms.
            Alarma b = alarma( "T", 0, 0, bDeltaMinus: false );
            b.parametri( 10, 60 );
            tick( b );
            Assert.False( b.is_alarma );
            b.parametri( 62, 60 );
            tick( b );
            Assert.True( b.is_alarma );
        }

        [Fact]
        public void a_set_point_change_larger_than_the_delta_resets_the_alarm()
        {
            Alarma a = alarma( "T", 0, 1 );
            a.parametri( 70, 60 );
            tick( a );
            Assert.True( a.is_alarma );
            // From here a new alarm would need 1 s, so the last tick shows that the reset is not
            // immediately raised again.
            a.config.m_nTimpDeclansare = 1;

            // A set-point move of 1.5 is within delta 2 and keeps the alarm.
            a.parametri( 70, 61.5 );
            tick( a );
            Assert.True( a.is_alarma );

            // A jump to 65 is larger than the delta and clears the alarm on this tick.
            a.parametri( 70, 65 );
            tick( a );
            Assert.False( a.is_alarma );
            tick( a );
            Assert.False( a.is_alarma );
        }

        [Fact]
        public void a_disabled_alarm_keeps_its_state_and_enabling_it_resets_it()
        {
            Alarma a = alarma( "T", 0, 0 );
            a.enabled = false;
            a.parametri( 70, 60 );
            // A disabled alarm ignores an out-of-range value.
            tick( a );
            Assert.False( a.is_alarma );

            a.enabled = true;
            tick( a );
            Assert.True( a.is_alarma );

            // Disabling keeps the alarm even after the value returns to the set point; enabling
            // clears it at once, without a tick.
            a.enabled = false;
            a.parametri( 60, 60 );
            tick( a );
            Assert.True( a.is_alarma );
            a.enabled = true;
            Assert.False( a.is_alarma );
        }

        static Email.Config email( int nPort )
        {
            return new Email.Config { m_strHost = "127.0.0.1", m_nPort = nPort, m_strFrom = "uscator@test", m_strTo = "operator@test", m_strSubject = "Alarma" };
        }

        [Fact]
        public void the_alarm_task_mails_a_notice_of_each_change()
        {
            using ( var smtp = new SmtpListener( 46110 ) )
            {
                Alarma temperatura = alarma( "Temperatura", 0, 0 ), umiditate = alarma( "Umiditate", 0, 0 );
                Alarme alarme = new Alarme( email( 46110 ) );
                alarme.add( temperatura );
                alarme.add( umiditate );
                // Both alarms are out of range before start, so the first mail lists both of them.
                temperatura.parametri( 65, 60 );
                umiditate.parametri( 40, 50 );
                alarme.start();
                try
                {
                    wait_until( () => smtp.m_mails.Count == 1 );
                    // 60.5 is within the delta, so only Temperatura changes and the second mail
                    // holds one line.
                    temperatura.parametri( 60.5, 60 );
                    wait_until( () => smtp.m_mails.Count == 2 );
                    Assert.False( alarme.error );
                }
                finally { alarme.stop(); }

                string[] astrMails = smtp.m_mails.ToArray();
                Assert.Contains( "Subject: Alarma\n", astrMails[0] );
                // After the blank line that ends the headers comes a timestamp, then one line per
                // changed alarm: the name padded to 16 characters, the status padded to 11, and
                // both values with two decimals.
                Assert.Matches( @"\n\n\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\n" +
                    @"Temperatura     - ALARMA     \( Actual: 65\.00 / Programat: 60\.00 \)\n" +
                    @"Umiditate       - ALARMA     \( Actual: 40\.00 / Programat: 50\.00 \)\n$", astrMails[0] );
                Assert.Matches( @"\n\n\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\n" +
                    @"Temperatura     - OK         \( Actual: 60\.50 / Programat: 60\.00 \)\n$", astrMails[1] );
            }
        }

        [Fact]
        public void the_error_flag_is_set_while_the_server_refuses_the_mail()
        {
            // Refusing from the start makes the first notice fail.
            using ( var smtp = new SmtpListener( 46111 ) { m_bRefuse = true } )
            {
                Alarma a = alarma( "T", 0, 0 );
                Alarme alarme = new Alarme( email( 46111 ) );
                alarme.add( a );
                a.parametri( 65, 60 );
                alarme.start();
                try
                {
                    wait_until( () => alarme.error );
                    smtp.m_bRefuse = false;
                    a.parametri( 60, 60 );
                    wait_until( () => !alarme.error );
                    // Only the notice sent after refusal stopped was stored, since a refused mail
                    // never reaches DATA.
                    Assert.Single( smtp.m_mails );
                }
                finally { alarme.stop(); }
            }
        }
    }
}
