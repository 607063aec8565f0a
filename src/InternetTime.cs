using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

/// <summary>
/// Reads the time from a daytime service (port 13) that answers in NIST's line format.
/// </summary>
public static class InternetTime {

	public static string Host = "time.nist.gov";
	public static int Port = 13;

	/// <summary>
	/// The service's UTC time, or DateTime.MinValue (0 ticks) when nothing answers.
	/// </summary>
	public static DateTime CurrentTickFromNIST() {
		try {
			using(TcpClient client = new TcpClient()) {
				if(!client.ConnectAsync(Host, Port).Wait(3000)) {
					return DateTime.MinValue;
				}
				client.ReceiveTimeout = 3000;

				// JJJJJ YY-MM-DD HH:MM:SS TT L H msADV UTC(NIST) *
				string[] parts = new StreamReader(client.GetStream()).ReadToEnd().Trim().Split(' ');
				return DateTime.ParseExact(parts[1] + " " + parts[2], "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
			}
		}
		catch(Exception e) {
			Debug.Log("CurrentTickFromNIST / " + e.Message);
			return DateTime.MinValue;
		}
	}
}
