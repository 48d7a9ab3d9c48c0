/*
 * Polls four boards over one shared transport, either a UDP socket or a serial COM port, using
 * ASCII frames of the form "$slave,51,cmd[,args]*CK", where CK is an XOR checksum in two hex
 * digits; replies must start "$51,slave,cmd". Dispatcher builds the port and the four board
 * objects that share it. Its task loop calls each board's serial(), which asks the board's Timer
 * whether a poll is due and, if so, runs the subclass cmd(); cmd() sends a frame through cmd_reply
 * and parses the reply through answer(). Each outcome is stored in a lock-guarded BoardStatus that
 * also counts consecutive errors. Callers read parsed data and status through get and change
 * outputs through Syncron fields, and config must be called before the task runs.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Text;
using ns_Log;
using ns_Serial;
using ns_Thread;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ns_Serial
{
	#region PORT

	/// <summary>
	/// Transport used by every board; read(n) fills the shared m_acReply buffer, and Serial.reply
	/// then checks that buffer in place.
	/// </summary>
	internal abstract class PORT
	{
		public abstract bool is_open	{ get; }
		public abstract void close();
		public abstract void write(byte[] ac);
		public abstract int bytes_to_read { get; }
		public abstract int read(int nRead);
		
		public byte[] m_acReply;

		/// <summary>
		/// Decodes the first nReply bytes for error logging, or returns "null datagram" while no
		/// buffer exists, as with UDP before its first Receive.
		/// </summary>
		public string reply(int nReply)
		{
			if (m_acReply != null)
				return Encoding.UTF8.GetString(m_acReply, 0, nReply);

			return "null datagram";
		}
	}

	internal class UDP : PORT
	{
		private UdpClient m_Socket;
		private bool m_bIsOpen;

		/// <summary>
		/// A UdpClient built from a server and port is bound to that remote, so write can call Send
		/// without an endpoint.
		/// </summary>
		public UDP(string strServer, int nPort)
		{
			m_Socket = new UdpClient(strServer, nPort);
			m_bIsOpen = true;
		}

		public override bool is_open
		{
			get { return m_bIsOpen; }
		}

		public override void close()
		{
			m_Socket.Close();
			m_bIsOpen = false;
		}

		public override void write(byte[] ac)
		{
			m_Socket.Send(ac, ac.Length);
		}

		public override int bytes_to_read
		{
			get { return m_Socket.Available; }
		}

		/// <summary>
		/// nRead is ignored: Receive returns a whole datagram and replaces m_acReply, so the caller
		/// compares the returned length to the expected length.
		/// </summary>
		public override int read(int nRead)
		{
			IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
				m_acReply = m_Socket.Receive(ref RemoteIpEndPoint);
			return m_acReply.Length;
		}
	}

	internal class COM : PORT
	{
		private SerialPort m_SerialPort;

		/// <summary>
		/// The 100-byte buffer must hold the longest reply (73 bytes for BoardUscator); the port
		/// name is built from the number, for example 3 gives "COM3", at 9600 baud 8N1.
		/// </summary>
		public COM(int nPort)
		{
			m_acReply = new byte[100];
			m_SerialPort = new SerialPort("COM"+nPort.ToString(), 9600, Parity.None, 8, StopBits.One);
			m_SerialPort.ReadTimeout = 0;
			m_SerialPort.Open();
		}

		public override bool is_open
		{
			get { return m_SerialPort.IsOpen; }
		}

		public override void close()
		{
			m_SerialPort.Close();
		}

		public override void write(byte[] ac)
		{
			// Discarding unread input first drops any late reply to an earlier frame, so the next
			// read starts at this frame's '$'.
			m_SerialPort.DiscardInBuffer();
			m_SerialPort.Write(ac, 0, ac.Length);
		}

		public override int bytes_to_read
		{
			get { return  m_SerialPort.BytesToRead; }
		}

		public override int read(int nRead)
		{
			return m_SerialPort.Read(m_acReply, 0, nRead);
		}}

	#endregion

	#region Serial, BoardError, Timer......................

	internal abstract class Serial
	{
		private PORT m_Port;
		private readonly int m_nSlave;
		private static bool ms_bLogErrors = false;
		
		protected Serial(PORT Port, int nSlave)
		{
			m_Port = Port;
			m_nSlave = nSlave;
		}

		public static bool log_errors
		{
			set { ms_bLogErrors = value; }
		}

		#region Comanda si raspuns modul

		private char m_cCmd;

		protected abstract bool cmd();

		protected void cmd(char cCmd, string strCmd)
		{
			// m_cCmd is stored here so reply can check the header. For example, slave 121, command
			// 'O' and argument "5" give "$121,51,O,5*" before the checksum.
			string strC = string.Format("${0},51,{1}", m_nSlave, m_cCmd = cCmd);
			if (strCmd != null)
			{
				strC += ',';
				strC += strCmd;
			}
			strC += '*';

			byte[] ac = Encoding.UTF8.GetBytes(strC);
			byte cCK = 0;
			// XOR over the bytes after '$' and before the final '*', appended as two uppercase hex
			// digits.
			for (int i = 1; i < ac.Length - 1; i++)
				cCK ^= ac[i];
			strC += string.Format("{0:X2}", cCK);

			ac = Encoding.UTF8.GetBytes(strC);
			m_Port.write(ac);
		}

		private BoardStatus m_error = new BoardStatus();

		protected bool reply(int nAnswer)
		{
			// Expected length: a 9-byte header "$51,sss,c" plus '*' and two checksum digits gives
			// 12; with a payload add a comma and nAnswer bytes, so 60 gives 73. This assumes a
			// three-digit slave number, as all boards here use.
			int nReply = 11 + (nAnswer>0 ? 2 + nAnswer : 1);
			BoardStatus.STATUS status = BoardStatus.STATUS.OK;

			#region Asteapta reply

			Stopwatch sw = Stopwatch.StartNew();
			// Waits until the whole reply is available or 500 ms pass; on timeout nRead stays 0
			// and the status becomes ERROR_NO_REPLY.
			do {} while (m_Port.bytes_to_read < nReply && sw.ElapsedMilliseconds<500);

			int nRead = 0;
			if (m_Port.bytes_to_read >= nReply)
				nRead = m_Port.read(nReply);
			#endregion

			// For UDP, nRead is the datagram length, so a datagram of any other size is reported
			// as ERROR_REPLY.
			if (nRead == nReply)
			{
				#region Calc checksum

				byte cCK = 0;
				// Same XOR range as cmd: it skips '$' and stops before '*' and the two checksum
				// digits.
				for (int i = 1; i < nReply - 2 - 1; i++)
					cCK ^= m_Port.m_acReply[i];

				string strCK = Encoding.UTF8.GetString(m_Port.m_acReply, nReply - 2, 2);

				int nCK;
				// A checksum field that does not parse as hex counts as ERROR_SUM_CTRL, just like
				// a mismatch.
				if (Int32.TryParse(strCK, NumberStyles.AllowHexSpecifier, null, out nCK) && cCK == (byte)nCK)
				{
					#endregion

					#region Verifica header

					string strHeader = string.Format("$51,{0},{1}", m_nSlave, m_cCmd);
					// Only the first 9 bytes form the header; the '*' must sit just before the
					// checksum, so a payload of the wrong length fails as ERROR_FRAME.
					string strReply = Encoding.UTF8.GetString(m_Port.m_acReply, 0, 9);

					if (strReply == strHeader && m_Port.m_acReply[nReply - 2 - 1] == '*')
					{
						#endregion

						#region Answer

						string strAnswer = "";
						// The payload starts after the header and its comma, at index 10, and is
						// exactly nAnswer bytes long.
						if (nAnswer > 0)
							strAnswer = Encoding.UTF8.GetString(m_Port.m_acReply, 10, nReply - 2 - 1 - 10);

						status = answer(strAnswer) ? BoardStatus.STATUS.OK : BoardStatus.STATUS.ERROR_ANSWER;
						#endregion
					}
					else
						status = BoardStatus.STATUS.ERROR_FRAME;
				}
				else
					status = BoardStatus.STATUS.ERROR_SUM_CTRL;
			}
			else
				status = (nRead>0) ? BoardStatus.STATUS.ERROR_REPLY : BoardStatus.STATUS.ERROR_NO_REPLY;

			#region Set status

			// The counter grows on each consecutive failed reply and returns to 0 after any
			// successful one.
			lock (m_error.m_lock)
			{
				m_error.m_eStatus = status;
				if (m_error.error)
					m_error.m_nCountError++;
				else
					m_error.m_nCountError = 0;
			}

			// The logging flag is static, so one Dispatcher setting applies to all boards.
			if (ms_bLogErrors && m_error.error)
				Log.log(string.Format("SERIAL ERROR: {0}\n{1}", status.ToString(), m_Port.reply(nRead)));

			#endregion

			return !m_error.error;
		}

		protected bool cmd_reply(char cCmd, string strCmd, int nAnswer)
		{
			cmd(cCmd, strCmd);
			return reply(nAnswer);
		}

		/// <summary>
		/// The default accepts any payload; BoardOut and BoardDAC expect none and keep it.
		/// </summary>
		protected virtual bool answer(string strAnswer)
		{
			return true;
		}

		#endregion

		public void error(out BoardStatus boardError)
		{
			m_error.get(out boardError);
		}

		public Timer	m_timer		= new Timer();

		/// <summary>
		/// A failed poll sets the now flag, so the next serial call retries at once instead of
		/// waiting a full period.
		/// </summary>
		public void serial()
		{
			if(m_timer.present && m_timer.serial)
			{
				if (!cmd())
					m_timer.m_bNow.value = true;
			}
		}
	}

	public class BoardStatus : SyncronData<BoardStatus>
	{
		public enum STATUS { UNINITIALIZED, OK, ERROR_NO_REPLY, ERROR_REPLY, ERROR_SUM_CTRL, ERROR_FRAME, ERROR_ANSWER };
		public STATUS		m_eStatus;
		public int			m_nCountError;

		public bool error
		{
			// Relies on enum order: UNINITIALIZED is below OK and is not counted as an error;
			// every value after OK is.
			get	{ return m_eStatus > STATUS.OK; }
		}

		public STATUS status
		{
			get { return m_eStatus; }
		}

		public string status_text
		{
			get { return m_eStatus.ToString(); }
		}
	}

	internal class Timer
	{
		#region private variables, properties

		private bool		m_bPresent = false;		// flag: Daca placa e prezenta

		public bool present
		{
			get { return m_bPresent; }
			// The stopwatch runs only while the board is present, so the period is measured from
			// the moment it is enabled.
			set
			{
				m_bPresent = value;
				if (m_bPresent)
					sw.Start();
				else
					sw.Stop();
			}
		}

		#endregion

		public int				m_nPeriod = 1000;				// perioada la care se interogheaza placa [ms]
		/// <summary>
		/// Starts true so the first serial check polls immediately.
		/// </summary>
		public Syncron<bool>	m_bNow = new Syncron<bool>(true);	// flag: trebuie interogata imediat placa

		private Stopwatch		sw = new Stopwatch();			// Cronometru pentru implementarea perioadei

		public bool serial
		{
			get
			{
				// A set now flag makes the poll due without looking at elapsed time; the restart
				// measures the next period from this poll.
				if (m_bNow.exchange(false) || sw.ElapsedMilliseconds >= m_nPeriod)
				{
					sw.Restart();
					return true;
				}
				else
					return false;
			}
		}
	}

	#endregion

	#region Dispatcher

	public class Dispatcher : Task
	{
		public enum BOARD { USCATOR, OUT, DAC, ISPM};

		private int				m_nPerioadaReinterogare;			// intârzierea [ms] intre cicluri, pentru a nu bombarda placile
		private PORT				m_port;

		private BoardUscator		m_boardUscator;
		private BoardOut			m_boardOut;
		private BoardDAC			m_boardDAC;
		private BoardISPM		m_boardISPM;


		#region Configurare comunicatie.....

		public Dispatcher(string strServer, int nPort, int nPerioadaReinterogare, bool bLogErrors = false)
		{
			close_port();
			m_port = new UDP(strServer, nPort);
			init(nPerioadaReinterogare, bLogErrors);
		}

		public Dispatcher(int nPort, int nPerioadaReinterogare, bool bLogErrors = false)
		{
			close_port();
			m_port = new COM(nPort);
			init(nPerioadaReinterogare, bLogErrors);
		}

		/// <summary>
		/// All four boards share one port and are polled only from the task thread, so their
		/// request and reply pairs never overlap.
		/// </summary>
		private void init(int nPerioadaReinterogare, bool bLogErrors)
		{
			m_boardUscator = new BoardUscator(m_port);
			m_boardOut = new BoardOut(m_port);
			m_boardDAC = new BoardDAC(m_port);
			m_boardISPM = new BoardISPM(m_port);

			m_nPerioadaReinterogare = nPerioadaReinterogare;
			Serial.log_errors = bLogErrors;
		}

		/// <summary>
		/// Refused while running because the task thread reads these timer fields.
		/// </summary>
		public void config(BOARD eBoard, bool bPresent, int nPeriod)
		{
			if (is_running)
				throw new Exception("Cannot configure dispatcher while running !");

   		   switch (eBoard)
			{
				case BOARD.USCATOR:	m_boardUscator.m_timer.present = bPresent;		m_boardUscator.m_timer.m_nPeriod = nPeriod;	break;
				case BOARD.OUT:		m_boardOut.m_timer.present = bPresent;			m_boardOut.m_timer.m_nPeriod = nPeriod;		break;
				case BOARD.DAC:		m_boardDAC.m_timer.present = bPresent;			m_boardDAC.m_timer.m_nPeriod = nPeriod;		break;
				case BOARD.ISPM:	m_boardISPM.m_timer.present = bPresent;			m_boardISPM.m_timer.m_nPeriod = nPeriod;	break;
			}
		}

		private void close_port()
		{
			if (m_port != null)
			{
				try
				{
					if (m_port.is_open)
						m_port.close();
				}
				catch (Exception e)
				{
					Log.log(e);
				}
			}
		}

		#endregion

		#region Function: Uscator....

		public void UscatorDataR(out UscatorDataR dataUscator)
		{
			m_boardUscator.dataR(out dataUscator);
		}

		public void UscatorSpecia(int nSpecia)
		{
			m_boardUscator.set_specia(nSpecia);
		}
		#endregion

		#region Function: Out

		public void Out(bool[] abOut)
		{
			m_boardOut.set_out(abOut);
		}

		#endregion

		#region Function: DAC

		public void DAC(int[] anDAC)
		{
			m_boardDAC.set_DAC(anDAC);
		}

		#endregion

		#region Function: ISPM

		public void ISPMDataR(out ISPMDataR dataISPM)
		{
			m_boardISPM.dataR(out dataISPM);
		}

		#endregion

		#region task

		/// <summary>
		/// BoardOut is checked every cycle and the other three in rotation. With a 100 ms period,
		/// BoardUscator is checked about every 300 ms plus reply time, and its own timer period can
		/// make that longer. The loop never ends by itself.
		/// </summary>
		protected override void task()
		{
			int nNuWait = 0;

			for(;;)
			{
				m_boardOut.serial();	// pe fiecare ciclu Out.serial
				switch (nNuWait%3)		// sa nu interogam toate placile la fiecare ciclu mai lent, trebuie sa lasam timp de prelucrare
				{
					case 0: m_boardUscator.serial(); break;
					case 1:	m_boardDAC.serial(); break;
					case 2:	m_boardISPM.serial(); break;
				}

				nNuWait++;
				System.Threading.Thread.Sleep(m_nPerioadaReinterogare);
			}
		}

		/// <summary>
		/// Closing the port here releases the socket or COM port when the task stops.
		/// </summary>
		protected override void on_stop()
		{
			close_port();
		}
		#endregion

		#region function: errors

		public void errors(BOARD eBoard, out BoardStatus boardError)
		{
			switch (eBoard)
			{
				case BOARD.USCATOR:	m_boardUscator.error(out boardError); break;
				case BOARD.OUT:		m_boardOut.error(out boardError);		break;
				case BOARD.DAC:		m_boardDAC.error(out boardError);		break;
				case BOARD.ISPM:	m_boardISPM.error(out boardError);	break;
   			// Values outside the enum return null.
   			default:														boardError = null;	break;
			}
		}

		#endregion

	}

	#endregion

	#region BoardUscator

	internal class BoardUscator : Serial
	{
		private UscatorDataR	m_dataR = new UscatorDataR();
		private Syncron<int>	m_nSpecia = new Syncron<int> (0); 

		public BoardUscator(PORT port)
			: base(port, 231)
		{}

		protected override bool cmd()
		{
     		return cmd_param();
		}
		private bool cmd_param()
		{
			// Two-digit species argument, for example 7 gives "07"; the reply must carry a 60-byte
			// payload.
			string strCmd = string.Format("{0:D2}", m_nSpecia.value);
			return cmd_reply('D', strCmd, 60);
		}

		protected override bool answer(string strAnswer)
		{
			string[] astrAnswer = strAnswer.Split(',');
			// Field 0 is not read; fields 1 to 6 hold three values for each of two channels, and
			// fields 7 to 14 hold the eight UL values. For example, i = 1 reads fields 4, 5 and 6.
			if(astrAnswer.Length == 15)
			{
				#region parse

				_answer answer = new _answer();

				// Parsing into a separate object first leaves m_dataR unchanged when any field is
				// bad; the false result becomes ERROR_ANSWER.
				try
				{
					for (int i = 0; i < 2; i++)
					{
						answer.m_anTemp[i]	= int.Parse(astrAnswer[1 + i * 3]);
						answer.m_anRH[i]	= int.Parse(astrAnswer[1 + i * 3 + 1]);
						answer.m_anUGL[i]	= int.Parse(astrAnswer[1 + i * 3 + 2]);
					}

					for (int i = 0; i < 8; i++)
						answer.m_anUL[i] = int.Parse(astrAnswer[7 + i]);
				}
				catch(Exception)
				{
					return false;
				}
				#endregion

				lock (m_dataR.m_lock)
				{
					for (int i = 0; i < 2; i++)
					{
						// Raw values are tenths, for example "253" becomes 25.3.
						m_dataR.m_afTemp[i] = answer.m_anTemp[i] / 10.0;
						m_dataR.m_afRH[i]	= answer.m_anRH[i] / 10.0;
						m_dataR.m_afUGL[i]	= answer.m_anUGL[i] / 10.0;
					}
					for (int i = 0; i < 8; i++)
						m_dataR.m_afUL[i] = answer.m_anUL[i] / 10.0;
				}
				return true;
			}
			else
				return false;
		}

		public void dataR(out UscatorDataR dataUscator)
		{
			m_dataR.get(out dataUscator);
		}

		public void set_specia(int nSpecia)
		{
			m_nSpecia.value = nSpecia;
		}

		#region class/struct _answer

		internal class _answer
		{
			public int[]	m_anTemp = new int[2];
			public int[]	m_anRH = new int[2];
			public int[]	m_anUGL = new int[2];
			public int[]	m_anUL = new int[8];
		}

		#endregion
	}

	/// <summary>
	/// Scaled readings; written under m_lock by the task thread.
	/// </summary>
	public class UscatorDataR : SyncronData<UscatorDataR>
	{
		public double[]	m_afTemp = new double[2];
		public double[]	m_afRH = new double[2];
		public double[]	m_afUGL = new double[2];
		public double[]	m_afUL = new double[8];	
	}
	
	#endregion

	#region Board OUT

	internal class BoardOut : Serial
	{
		private Syncron<bool> m_abOut = new Syncron<bool>(16, false);

		public BoardOut(PORT port) : base(port, 121)
		{}

		protected override bool cmd()
		{
			return cmd_out();
		}

		private bool cmd_out()
		{
			bool[] abO;
			m_abOut.aget(out abO);

			short sBmp = 0;
			// Bit i is output i, for example outputs 0 and 2 give 5; output 15 alone gives 1<<15,
			// which the short cast turns into -32768, and that is how it is sent.
			for(int i=0; i<16; i++)
				sBmp += (short)(abO[i] ? 1<<i : 0);
			
			return cmd_reply('O', string.Format("{0}",sBmp), 0);
		}

		public void set_out(bool[] abOut)
		{
			m_abOut.aset(abOut);
			// The now flag gets new outputs sent on the next cycle instead of after the timer
			// period.
			m_timer.m_bNow.value = true;
		}
	}

	#endregion

	#region Board DAC

	internal class BoardDAC : Serial
	{
		private Syncron<int> m_anDAC = new Syncron<int>(4, 0);

		public BoardDAC(PORT port)
			: base(port, 131)
		{ }

		protected override bool cmd()
		{
			return cmd_dac();
		}

		private bool cmd_dac()
		{
			int[] anDAC;
			m_anDAC.aget(out anDAC);

			// Channels are sent in reverse order, channel 3 first, and no payload is expected
			// back.
			return cmd_reply('O', string.Format("{0},{1},{2},{3}", anDAC[3], anDAC[2], anDAC[1], anDAC[0]), 0);
		}

		/// <summary>
		/// The now flag is not set here, so new values go out when the board's period next expires.
		/// </summary>
		public void set_DAC(int[] anDAC)
		{
			m_anDAC.aset(anDAC);
		}
	}

	#endregion

	#region Board speciala ISPM

	internal class BoardISPM : Serial
	{
		private ISPMDataR m_dataR = new ISPMDataR();

		public BoardISPM(PORT port) : base(port, 241)
		{}

		protected override bool cmd()
		{
			return cmd_ispm();
		}

		private bool cmd_ispm()
		{
			// No argument; the 31-byte payload must split into eight comma-separated integers, for
			// example eight three-digit values and seven commas.
			return cmd_reply('I', null, 31);
		}

		protected override bool answer(string strAnswer)
		{
			string[] astrAnswer = strAnswer.Split(',');
			if (astrAnswer.Length == 8)
			{
				#region parse

				_answer answer = new _answer();

				try
				{
					for (int i = 0; i < 8; i++)
						answer.m_anTemp[i] = int.Parse(astrAnswer[i]);
   				}
				catch (Exception)
				{
					return false;
				}
				#endregion

				// Values are tenths, divided by 10 under the lock that dataR readers also use.
				lock (m_dataR.m_lock)
				{
					for (int i = 0; i < 8; i++)
						m_dataR.m_afTemp[i] = answer.m_anTemp[i] / 10.0;
				}

				return true;
			}
			else
				return false;
		}

		public void dataR(out ISPMDataR dataISPM)
		{
			m_dataR.get(out dataISPM);
		}

		#region class/struct _answer

		internal class _answer
		{
			public int[] m_anTemp = new int[8];
		}

		#endregion
	}

	public class ISPMDataR : SyncronData<ISPMDataR>
	{
		public double[] m_afTemp = new double[8];
	}

	#endregion
}
