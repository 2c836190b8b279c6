/*
 * Starts the web-service project as a dotnet child process on a free loopback port and waits until
 * the port accepts connections. Url gives tests the endpoint, and Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Runs the web-service stand-in (stubs/AutomationService) on a free loopback port.
/// </summary>
public sealed class AutomationServiceFixture : IDisposable
{
	readonly Process m_Server;

	public string Url { get; }

	public AutomationServiceFixture()
	{
		// Port 0 lets the system pick a free port, and the probe stops at once so the server can
		// bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		// This assembly lies in tests/bin/<Configuration>/net48; the stand-in is built beside it.
		DirectoryInfo output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
		string configuration = output.Parent.Name;
		// BaseDirectory is tests/bin/<Configuration>/net48, so its Parent's name is the
		// configuration, and four Parent steps up (net48, configuration, bin, tests) reach the
		// repository root.
		string root = output.Parent.Parent.Parent.Parent.FullName;
		string server = Path.Combine(root, "stubs", "AutomationService", "bin", configuration, "net10.0", "AutomationService.dll");
		m_Server = Process.Start(new ProcessStartInfo("dotnet", "\"" + server + "\" --urls http://127.0.0.1:" + port) { UseShellExecute = false });
		Url = "http://127.0.0.1:" + port + "/garretra.Services/AutomationService.asmx";

		// The loop polls every 200 ms. The filter retries only while the 30 seconds last and the
		// server still runs; otherwise the SocketException escapes and the fixture fails.
		for (DateTime end = DateTime.Now.AddSeconds(30); ; Thread.Sleep(200))
		{
			try
			{
				using (new TcpClient("127.0.0.1", port))
					return;
			}
			catch (SocketException) when (DateTime.Now < end && !m_Server.HasExited)
			{
			}
		}
	}

	public void Dispose()
	{
		m_Server.Kill();
		m_Server.WaitForExit();
	}
}
