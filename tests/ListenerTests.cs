using System;
using System.IO;
using Xunit;

namespace SchedListener_
{
using DORVODOR;

public class ListenerTests
{
	private static readonly string thisHost = Environment.MachineName;

	[Fact]
	public void ShowsUsage()
	{
		using (Listener listener = new Listener(null, "/?"))
		{
			listener.Stop();
			foreach (string expected in new string[] { "schedlistener.exe", "/port:", "/install", "/uninstall", "/clearlicensehost" })
				Assert.Contains(expected, listener.Output);
		}
	}

	[Fact]
	public void ListensAsTheAdministrationDatabaseSaysAndRunsAnEngine()
	{
		int port = Listener.FreePort();
		using (Listener listener = new Listener(Listener.Rows(thisHost, thisHost, port), ""))
		{
			Listener.Connect<ISchedulerJobServer>(port, "SchedulerJobServer").Execute(null, null, "/bin/sh", "-c \"echo ran > engine.txt\"");
			Assert.True(File.Exists(Path.Combine(listener.Folder, "engine.txt")));

			listener.Stop();
			Assert.Contains(String.Format("Listening on port {0} as specified in the administration database.", port), listener.Output);
			Assert.Contains("Listening for license requests.", listener.Output);
			Assert.Contains("Listening for engine requests.", listener.Output);
			Assert.Contains("Received a request to execute /bin/sh", listener.Output);
			Assert.Contains("Execution of /bin/sh completed", listener.Output);
			Assert.Equal(0, listener.ExitCode);
		}
	}

	[Fact]
	public void PortFromTheCommandLineKeepsTheRolesOfTheAdministrationDatabase()
	{
		int port = Listener.FreePort();
		using (Listener listener = new Listener(Listener.Rows(thisHost, "", port + 1), "/port:" + port))
		{
			Listener.Connect<ISchedulerJobServer>(port, "SchedulerJobServer").Execute(null, null, "/bin/sh", "-c \"echo ran > engine.txt\"");
			Assert.True(File.Exists(Path.Combine(listener.Folder, "engine.txt")));

			listener.Stop();
			Assert.Contains(String.Format("Listening on port {0} as specified by the command line.", port), listener.Output);
			Assert.Contains("Listening for engine requests.", listener.Output);
			Assert.DoesNotContain("Listening for license requests.", listener.Output);
		}
	}

	[Fact]
	public void RefusesToStartWithoutDatabaseRoleOrPort()
	{
		AssertRefused(null, "", "The administration database (file m_config) cannot be opened.");
		AssertRefused(Listener.Rows("othercomputer", "othercomputer", 3412), "", "does not configure this computer");
		AssertRefused(Listener.Rows("othercomputer", "othercomputer", 3412), "/port:" + Listener.FreePort(), "does not configure this computer");
		AssertRefused(Listener.Rows(thisHost, thisHost, ""), "", "The port on which listening is not defined.");
	}

	private static void AssertRefused(string config, string args, string error)
	{
		using (Listener listener = new Listener(config, args))
		{
			listener.Stop();
			Assert.Contains(error, listener.Output);
			Assert.Equal(1, listener.ExitCode);
		}
	}

	[Fact]
	public void UninstallClearsTheLicenseServerHost()
	{
		using (Listener listener = new Listener(Listener.Rows(thisHost, thisHost, 3412), "/uninstall /clearlicensehost"))
		{
			listener.Stop();
			string config = File.ReadAllText(Path.Combine(listener.Folder, "m_config"));
			Assert.Contains("EngineServerHost=" + thisHost + "\n", config);
			Assert.Contains("\nLicenseServerHost=\n", config);
			Assert.Contains("SchedServerPort=3412\n", config);
			Assert.Equal(0, listener.ExitCode);
		}
	}

	[Fact]
	public void LicenseServerRefusesEveryLicense()
	{
		int port = Listener.FreePort();
		using (Listener listener = new Listener(Listener.Rows("", thisHost, port), ""))
		{
			ISchedulerLicenseServer licenseServer = Listener.Connect<ISchedulerLicenseServer>(port, "SchedulerLicenseServer");
			DateTime serverTime = DateTime.FromOADate(licenseServer.GetServerDateTime());
			Assert.InRange(serverTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

			licenseServer.AddServerTransaction("client", "transaction");
			Assert.Equal("", licenseServer.GetServerTransaction("client"));
			Assert.Equal("This license server stand-in grants no license.", licenseServer.GetInfo());
			Assert.Equal("not used anymore", licenseServer.ValidateExtension("extension"));
			listener.Stop();
		}
	}
}
}
