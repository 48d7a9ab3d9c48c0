/*
 * Runs a Dispatcher against Boards, a local answerer on a UDP port or on one end of a socat pty
 * pair. Boards records every request frame on a background thread and answers through the
 * swappable m_reply delegate. Its default reply echoes the board address and command with canned
 * values. poll configures four boards, sets their outputs and waits until every status is OK;
 * assert_polled then checks the queued requests and the values the dispatcher parsed. The theory
 * swaps in a faulty reply, waits for two errors in a row, then restores reply and expects
 * recovery.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ns_Serial;
using Xunit;
using STATUS = ns_Serial.BoardStatus.STATUS;

namespace Tests.nsSerial
{
    // A tiny answerer for the boards, over UDP or a serial line: keeps each frame it gets and answers as the boards
    // do, through m_reply (null: no answer).
    class Boards : IDisposable
    {
        /// <summary>
        /// The canned answer to board 231; the answer fault alters one value in it, and its length
        /// fixes where the checksum fault cuts the reply.
        /// </summary>
        public const string USCATOR = "0007,600,700,120,611,711,131,300,301,302,303,304,305,306,307";
        /// <summary>
        /// Concurrent because the serve thread enqueues while the test thread reads it in
        /// assert_polled.
        /// </summary>
        public readonly ConcurrentQueue<string> m_frames = new ConcurrentQueue<string>();
        /// <summary>
        /// Volatile so that a swap made by the test thread is seen by the serve thread on its next
        /// frame.
        /// </summary>
        public volatile Func<string, string> m_reply = reply;
        /// <summary>
        /// Sender port of the last datagram, used after Dispose to probe the dispatcher's own
        /// socket.
        /// </summary>
        public int m_nPeerPort;
        private IDisposable m_port;

        public Boards( int nUdpPort )
        {
            var socket = new UdpClient( new IPEndPoint( IPAddress.Loopback, nUdpPort ) );
            m_port = socket;
            serve( () =>
            {
                IPEndPoint from = new IPEndPoint( IPAddress.Any, 0 );
                // Receive blocks until a datagram arrives and fills from with its sender, and the
                // reply goes back to that endpoint.
                string strReply = answer( Encoding.ASCII.GetString( socket.Receive( ref from ) ) );
                m_nPeerPort = from.Port;
                if ( strReply != null ) socket.Send( Encoding.ASCII.GetBytes( strReply ), strReply.Length, from );
            } );
        }

        public Boards( string strTty )
        {
            var port = new SerialPort( strTty, 9600, Parity.None, 8, StopBits.One );
            port.Open();
            m_port = port;
            string strFrame = "";
            serve( () =>
            {
                // Bytes arrive one at a time; a frame is complete once the two checksum characters
                // follow its '*', and the buffer then restarts empty.
                strFrame += (char)port.ReadByte();
                if ( strFrame.Length > 3 && strFrame[strFrame.Length - 3] == '*' )
                {
                    string strReply = answer( strFrame );
                    if ( strReply != null ) port.Write( strReply );
                    strFrame = "";
                }
            } );
        }

        private void serve( Action step )
        {
            // Runs the step forever on a background thread; disposing the port makes the blocked
            // read throw, which ends the loop quietly.
            new Thread( () => { try { for ( ;; ) step(); } catch ( Exception ) { } } ) { IsBackground = true }.Start();
        }

        private string answer( string strFrame )
        {
            m_frames.Enqueue( strFrame );
            return m_reply( strFrame );
        }

        public static string frame( string strBody )
        {
            // The checksum is the XOR of every body character as two uppercase hex digits: a body
            // of "A" alone gives 0x41, framed as $A*41.
            return "$" + strBody + "*" + strBody.Aggregate( 0, ( ck, c ) => ck ^ c ).ToString( "X2" );
        }

        // "$<board>,51,<cmd>[,<args>]*CK" -> "$51,<board>,<cmd>[,<answer>]*CK"
        public static string reply( string strFrame )
        {
            // Strips the leading $ and the trailing *CK: "$231,51,D,07*5B" leaves "231,51,D,07",
            // split into 231, 51, D, 07, and the answer is framed from 51, 231, D and the USCATOR
            // list.
            string[] astr = strFrame.Substring( 1, strFrame.Length - 4 ).Split( ',' );
            // Board 231 gets the USCATOR list, board 241 eight values, and any other board only
            // the echo of its command.
            string strAnswer = astr[0] == "231" ? "," + USCATOR : astr[0] == "241" ? ",560,561,562,563,564,565,566,567" : "";
            return frame( "51," + astr[0] + "," + astr[2] + strAnswer );
        }

        public void Dispose()
        {
            m_port.Dispose();
        }
    }

    public class SerialTests
    {
        static readonly Dispatcher.BOARD[] BOARDS = { Dispatcher.BOARD.USCATOR, Dispatcher.BOARD.OUT, Dispatcher.BOARD.DAC, Dispatcher.BOARD.ISPM };

        static BoardStatus status( Dispatcher dispatcher, Dispatcher.BOARD eBoard )
        {
            BoardStatus boardStatus;
            dispatcher.errors( eBoard, out boardStatus );
            return boardStatus;
        }

        static void wait_until( Func<bool> condition )
        {
            // At most 300 tries 10 ms apart, about 3 s, then a final assert.
            for ( int i = 0; i < 300 && !condition(); i++ ) Thread.Sleep( 10 );
            Assert.True( condition() );
        }

        // configures every board, sets the commands, polls until every board answered well, and stops
        static void poll( Dispatcher dispatcher )
        {
            foreach ( var eBoard in BOARDS ) dispatcher.config( eBoard, true, 50 );
            dispatcher.UscatorSpecia( 7 );
            // Sixteen outputs with only 0, 2 and 15 on.
            dispatcher.Out( Enumerable.Range( 0, 16 ).Select( i => i == 0 || i == 2 || i == 15 ).ToArray() );
            dispatcher.DAC( new[] { 1, 2, 3, 4 } );
            dispatcher.start();
            // stop runs in finally, so a failed wait does not leave the dispatcher polling while
            // the ports are closed.
            try { wait_until( () => BOARDS.All( eBoard => status( dispatcher, eBoard ).status == STATUS.OK ) ); }
            finally { dispatcher.stop(); }
        }

        static void assert_polled( Dispatcher dispatcher, Boards boards )
        {
            // Each request must have reached the boards at least once; the checks below show the
            // canned answers were parsed into the data objects.
            Assert.Contains( "$231,51,D,07*5B", boards.m_frames );
            Assert.Contains( "$121,51,O,-32763*4B", boards.m_frames );
            // The DAC request carries the values 1, 2, 3, 4 in reverse order.
            Assert.Contains( "$131,51,O,4,3,2,1*7C", boards.m_frames );
            Assert.Contains( "$241,51,I*7A", boards.m_frames );

            UscatorDataR uscator;
            dispatcher.UscatorDataR( out uscator );
            Assert.Equal( new[] { 60.0, 61.1 }, uscator.m_afTemp );
            Assert.Equal( new[] { 70.0, 71.1 }, uscator.m_afRH );
            Assert.Equal( new[] { 12.0, 13.1 }, uscator.m_afUGL );
            Assert.Equal( new[] { 30.0, 30.1, 30.2, 30.3, 30.4, 30.5, 30.6, 30.7 }, uscator.m_afUL );

            ISPMDataR ispm;
            dispatcher.ISPMDataR( out ispm );
            Assert.Equal( new[] { 56.0, 56.1, 56.2, 56.3, 56.4, 56.5, 56.6, 56.7 }, ispm.m_afTemp );
        }

        [Fact]
        public void a_dispatcher_over_udp_sends_the_commands_parses_the_values_and_closes_its_port_on_stop()
        {
            using ( var boards = new Boards( 46120 ) )
            {
                var dispatcher = new Dispatcher( "127.0.0.1", 46120, 5 );
                poll( dispatcher );
                assert_polled( dispatcher, boards );
                // the port is closed: a datagram to it from the boards' port is refused
                boards.Dispose();
                using ( var probe = new UdpClient( new IPEndPoint( IPAddress.Loopback, 46120 ) ) )
                {
                    // With no socket left on the dispatcher's port, the system answers port
                    // unreachable and the next Receive on this connected socket fails with
                    // ConnectionRefused; an open port would instead time out after 1 s.
                    probe.Connect( "127.0.0.1", boards.m_nPeerPort );
                    probe.Client.ReceiveTimeout = 1000;
                    probe.Send( new byte[1], 1 );
                    IPEndPoint from = null;
                    Assert.Equal( SocketError.ConnectionRefused, Assert.Throws<SocketException>( () => probe.Receive( ref from ) ).SocketErrorCode );
                }
            }
        }

        [Fact]
        public void a_dispatcher_over_a_com_port_does_the_same_over_the_serial_line()
        {
            // Mono opens the port name (COM46121) as a path in the current folder; socat makes it, a pty pair
            string strTty = Path.Combine( Path.GetTempPath(), "boards46121.tty" );
            // Clears links that may be left over, so the wait below only passes on the new ones.
            File.Delete( "COM46121" );
            File.Delete( strTty );
            var socat = Process.Start( new ProcessStartInfo( "socat",
                "pty,raw,echo=0,link=" + Path.GetFullPath( "COM46121" ) + " pty,raw,echo=0,link=" + strTty ) { UseShellExecute = false } );
            try
            {
                // socat makes the links on its own schedule, so both must exist before either end
                // is opened.
                wait_until( () => File.Exists( "COM46121" ) && File.Exists( strTty ) );
                using ( var boards = new Boards( strTty ) )
                {
                    // Boards already holds the other end of the pty pair, so the dispatcher's
                    // frames reach it byte by byte.
                    var dispatcher = new Dispatcher( 46121, 5 );
                    poll( dispatcher );
                    assert_polled( dispatcher, boards );
                }
            }
            finally
            {
                // Killing socat ends the pty pair; the links are deleted too in case they remain.
                socat.Kill();
                File.Delete( "COM46121" );
                File.Delete( strTty );
            }
        }

        [Theory]
        [InlineData( "none", STATUS.ERROR_NO_REPLY )]
        [InlineData( "longer", STATUS.ERROR_REPLY )]
        [InlineData( "checksum", STATUS.ERROR_SUM_CTRL )]
        [InlineData( "header", STATUS.ERROR_FRAME )]
        [InlineData( "answer", STATUS.ERROR_ANSWER )]
        public void a_bad_reply_sets_its_status_and_counts_the_errors_in_a_row_until_a_good_one( string strFault, STATUS eStatus )
        {
            Func<string, string> fault = null;
            switch ( strFault )
            {
                // Appends one character after the checksum, making the reply one longer than a
                // well-formed one.
                case "longer": fault = strFrame => Boards.reply( strFrame ) + "0"; break;
                // With a one-letter command the board 231 reply is 73 characters: $, the
                // 69-character body, * and two digits; Remove(71) keeps everything up to the * and
                // "00" replaces the checksum.
                case "checksum": fault = strFrame => Boards.reply( strFrame ).Remove( 71 ) + "00"; break;
                // A well-formed frame naming board 241 in answer to a request for 231.
                case "header": fault = strFrame => Boards.frame( "51,241,D," + Boards.USCATOR ); break;
                // Turns 600 into 6x0; the frame is rebuilt with a valid checksum, so only the
                // value is not a number.
                case "answer": fault = strFrame => Boards.frame( "51,231,D," + Boards.USCATOR.Replace( "600", "6x0" ) ); break;
                default: fault = strFrame => null; break;
            }

            using ( var boards = new Boards( 46122 ) { m_reply = fault } )
            {
                // Only USCATOR is configured here, so every frame the fault handles is a request
                // to board 231.
                var dispatcher = new Dispatcher( "127.0.0.1", 46122, 1 );
                dispatcher.config( Dispatcher.BOARD.USCATOR, true, 0 );
                dispatcher.start();
                try
                {
                    // Two errors in a row show the count grows while the fault lasts; the status
                    // then names the fault and the data stay at zero.
                    wait_until( () => status( dispatcher, Dispatcher.BOARD.USCATOR ).m_nCountError >= 2 );
                    Assert.Equal( eStatus, status( dispatcher, Dispatcher.BOARD.USCATOR ).status );
                    UscatorDataR uscator;
                    dispatcher.UscatorDataR( out uscator );
                    Assert.Equal( 0.0, uscator.m_afTemp[0] );

                    // The well-formed reply must bring the status back to OK, reset the error
                    // count to 0 and fill in the values.
                    boards.m_reply = Boards.reply;
                    wait_until( () => status( dispatcher, Dispatcher.BOARD.USCATOR ).status == STATUS.OK );
                    Assert.Equal( 0, status( dispatcher, Dispatcher.BOARD.USCATOR ).m_nCountError );
                    dispatcher.UscatorDataR( out uscator );
                    Assert.Equal( 60.0, uscator.m_afTemp[0] );
                }
                finally { dispatcher.stop(); }
            }
        }
    }
}
