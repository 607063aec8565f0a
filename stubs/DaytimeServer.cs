// Stand-in for NIST's daytime server (port 13): a TCP listener on 127.0.0.1 that answers each
// connection with one line in NIST's daytime format, read from this machine's UTC clock.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class DaytimeServer {

	/// <summary>
	/// Listens on a free port of 127.0.0.1 and returns that port.
	/// </summary>
	public static int Start() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Task.Run(() => Serve(listener));
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	private static void Serve(TcpListener listener) {
		while(true) {
			using(TcpClient client = listener.AcceptTcpClient()) {
				DateTime now = DateTime.UtcNow;
				// JJJJJ YY-MM-DD HH:MM:SS TT L H msADV UTC(NIST) *, JJJJJ the Modified Julian Day.
				string line = string.Format(CultureInfo.InvariantCulture, "\n{0:00000} {1:yy-MM-dd HH:mm:ss} 00 0 0  50.0 UTC(NIST) * \n", (now - new DateTime(1858, 11, 17)).Days, now);
				byte[] bytes = Encoding.ASCII.GetBytes(line);
				client.GetStream().Write(bytes, 0, bytes.Length);
			}
		}
	}
}
