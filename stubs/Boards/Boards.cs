// Stand-in for the dryer's boards that ns_Serial (006_nsSerial/src/Serial.cs) polls: Uscator (231), Out (121),
// DAC (131) and ISPM (241). A frame "$<board>,51,<cmd>[,<args>]*<CK>" is answered with
// "$51,<board>,<cmd>[,<answer>]*<CK>" (CK: XOR of the bytes between '$' and '*', two hex digits), over UDP
// (udp=PORT, on 127.0.0.1) and/or over a serial line (tty=PATH, e.g. the far end of a socat pty pair).
//   Uscator D,<species>  -> "SSSS,T1,RH1,UGL1,T2,RH2,UGL2,UL1,...,UL8" (the species, then tenths, 3 digits each)
//   ISPM I               -> "C1,...,C8" (core temperatures, tenths, 3 digits each)
//   Out O,<bitmap> and DAC O,<DAC4>,<DAC3>,<DAC2>,<DAC1> -> no answer; what they set is kept and printed.
// The measured values come from the command line (temp, rh, ugl, ul, core; channel i is 0.1*i above) and swing
// over a minute by +-drift (default 1.0; drift=0 keeps them fixed).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Boards
{
	static class Program
	{
		private static Dictionary<string, double> ms_values = new Dictionary<string, double>
			{ { "temp", 60 }, { "rh", 70 }, { "ugl", 12 }, { "ul", 30 }, { "core", 56 }, { "drift", 1 } };
		private static Stopwatch ms_sw = Stopwatch.StartNew();
		private static object ms_lock = new object();
		private static string ms_strSpecia, ms_strOut, ms_strDAC;

		static int Main(string[] args)
		{
			string strUdp = null, strTty = null;
			foreach (string arg in args)
			{
				string[] kv = arg.Split('=');
				if (kv.Length == 2 && kv[0] == "udp") strUdp = kv[1];
				else if (kv.Length == 2 && kv[0] == "tty") strTty = kv[1];
				else if (kv.Length == 2 && ms_values.ContainsKey(kv[0])) ms_values[kv[0]] = double.Parse(kv[1], CultureInfo.InvariantCulture);
				else strUdp = strTty = null;
			}
			if (strUdp == null && strTty == null)
			{
				Console.WriteLine("usage: mono Boards.exe [udp=PORT] [tty=PATH] [temp=60] [rh=70] [ugl=12] [ul=30] [core=56] [drift=1]");
				return 1;
			}

			if (strUdp != null)
			{
				var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(strUdp)));
				new Thread(() => udp(socket)) { IsBackground = true }.Start();
				Console.WriteLine("boards on udp 127.0.0.1:" + strUdp);
			}
			if (strTty != null)
			{
				var port = new SerialPort(strTty, 9600, Parity.None, 8, StopBits.One);
				port.Open();
				new Thread(() => tty(port)) { IsBackground = true }.Start();
				Console.WriteLine("boards on " + strTty);
			}
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		private static void udp(UdpClient socket)
		{
			for (;;)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				string strReply = reply(Encoding.ASCII.GetString(socket.Receive(ref from)));
				if (strReply != null)
					socket.Send(Encoding.ASCII.GetBytes(strReply), strReply.Length, from);
			}
		}

		private static void tty(SerialPort port)
		{
			string strFrame = "";
			for (;;)
			{
				char c = (char)port.ReadByte();
				if (c == '$') strFrame = "";
				strFrame += c;
				if (strFrame.Length > 3 && strFrame[strFrame.Length - 3] == '*')
				{
					string strReply = reply(strFrame);
					if (strReply != null) port.Write(strReply);
					strFrame = "";
				}
			}
		}

		private static string checksum(string str)
		{
			byte cCK = 0;
			foreach (char c in str) cCK ^= (byte)c;
			return cCK.ToString("X2");
		}

		private static string reply(string strFrame)
		{
			int nStar = strFrame.Length - 3;
			string strBody = nStar > 1 && strFrame[0] == '$' && strFrame[nStar] == '*' ? strFrame.Substring(1, nStar - 1) : null;
			string[] astr = strBody != null && strFrame.Substring(nStar + 1) == checksum(strBody) ? strBody.Split(',') : new string[0];
			if (astr.Length < 3 || astr[1] != "51")
			{
				Console.WriteLine("not a frame of the boards: " + strFrame);
				return null;
			}

			string strAnswer = null;
			lock (ms_lock)
			{
				switch (astr[0] + astr[2])
				{
					case "231D":
						show(ref ms_strSpecia, "species " + int.Parse(astr[3]));
						strAnswer = int.Parse(astr[3]).ToString("D4");
						for (int i = 0; i < 2; i++)
							strAnswer += value("temp", i) + value("rh", i) + value("ugl", i);
						for (int i = 0; i < 8; i++)
							strAnswer += value("ul", i);
						break;
					case "121O":
						show(ref ms_strOut, "outputs 16..1: " + Convert.ToString((ushort)short.Parse(astr[3]), 2).PadLeft(16, '0'));
						break;
					case "131O":
						show(ref ms_strDAC, string.Format("DAC 1..4: {0},{1},{2},{3}", astr[6], astr[5], astr[4], astr[3]));
						break;
					case "241I":
						for (int i = 0; i < 8; i++)
							strAnswer += value("core", i);
						strAnswer = strAnswer.Substring(1);
						break;
					default:
						Console.WriteLine("no board answers: " + strFrame);
						return null;
				}
			}
			string strReply = "51," + astr[0] + "," + astr[2] + (strAnswer != null ? "," + strAnswer : "");
			return "$" + strReply + "*" + checksum(strReply);
		}

		// ",VVV": the value of channel i in tenths
		private static string value(string strName, int i)
		{
			double f = ms_values[strName] + 0.1 * i + ms_values["drift"] * Math.Sin(ms_sw.Elapsed.TotalSeconds * Math.PI / 30);
			return "," + Math.Max(0, Math.Min(999, (int)Math.Round(f * 10))).ToString("D3");
		}

		private static void show(ref string strOld, string strNew)
		{
			if (strOld != strNew) Console.WriteLine(strOld = strNew);
		}
	}
}
