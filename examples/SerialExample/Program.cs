// The dryer's boards polled through ns_Serial.Dispatcher (against stubs/Boards): first over UDP, then over a COM
// port. The boards are configured, the outputs, DAC values and species set, and the Uscator and ISPM values and
// each board's status printed.
// Usage: SerialExample.exe [host] [udp port] [COM number]   (127.0.0.1 46001 7; COM7 is a path in the current folder)
using System;
using System.Threading;
using ns_Serial;

namespace SerialExample
{
	static class Program
	{
		static void Main(string[] args)
		{
			string strHost = args.Length > 0 ? args[0] : "127.0.0.1";
			int nUdp = args.Length > 1 ? int.Parse(args[1]) : 46001;
			int nCom = args.Length > 2 ? int.Parse(args[2]) : 7;

			Console.WriteLine("UDP " + strHost + ":" + nUdp);
			poll(new Dispatcher(strHost, nUdp, 20), 3);

			Console.WriteLine("COM" + nCom);
			try { poll(new Dispatcher(nCom, 20), 5); }
			catch (Exception ex) { Console.WriteLine("COM" + nCom + ": " + ex.Message); }
		}

		static void poll(Dispatcher dispatcher, int nSpecia)
		{
			foreach (Dispatcher.BOARD eBoard in Enum.GetValues(typeof(Dispatcher.BOARD)))
				dispatcher.config(eBoard, true, 200);

			dispatcher.UscatorSpecia(nSpecia);
			dispatcher.Out(new bool[] { true, false, true, false, false, false, false, false, false, false, false, false, false, false, false, true });
			dispatcher.DAC(new int[] { 100 * nSpecia, 200, 300, 400 });
			dispatcher.start();
			Thread.Sleep(1500);

			UscatorDataR uscator;
			dispatcher.UscatorDataR(out uscator);
			Console.WriteLine("  Uscator: temperature {0} / {1}, RH {2} / {3}, UGL {4} / {5}", uscator.m_afTemp[0], uscator.m_afTemp[1],
				uscator.m_afRH[0], uscator.m_afRH[1], uscator.m_afUGL[0], uscator.m_afUGL[1]);
			Console.WriteLine("  Uscator: UL " + string.Join(" ", uscator.m_afUL));

			ISPMDataR ispm;
			dispatcher.ISPMDataR(out ispm);
			Console.WriteLine("  ISPM: " + string.Join(" ", ispm.m_afTemp));

			foreach (Dispatcher.BOARD eBoard in Enum.GetValues(typeof(Dispatcher.BOARD)))
			{
				BoardStatus status;
				dispatcher.errors(eBoard, out status);
				Console.WriteLine("  {0,-8} {1} ({2} errors in a row)", eBoard, status.status_text, status.m_nCountError);
			}
			dispatcher.stop();
		}
	}
}
