using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace SchedListener_
{
using DORVODOR;

/// <summary>
/// Starts the remoting listener for license requests, engine requests or both, as the admin
/// database assigns them to this computer.
/// </summary>
class ServerImpl : IDisposable
{
	// These names must be kept in sync with the actual executable names:

	private const string schedlistenerexe   = "schedlistener.exe";
	private const string licenseserverexe   = "licenseserver.exe";

	/// <summary>
	/// Any failure is logged and ends the process with exit code 1, also when running as a service.
	/// </summary>
	public void Start(string[] args)
	{
		try
		{
			// This will apply changes performed in the admin. database to SAD.
			
			StringBuilder errorMessage = new StringBuilder(512);
			// Runs first; a non-empty message in the 512-character buffer aborts startup.
			ApplyAdminDBOneShot(errorMessage, errorMessage.Capacity);
			if (errorMessage.ToString().Length > 0)
				throw new ApplicationException(errorMessage.ToString());

		// Determine port to listen on:
			
			int thePort = 0; string portStr;
			bool getLicenseRequests = false, getEngineRequests = false;

			if (Program.GetCmdLineArgValue("port:", args, out portStr))
			{
				// The database is still read to decide which requests to serve. Only its port is
				// replaced by the command-line value, and a non-numeric value fails the start.
				GetParamsFromAdminDatabase(out thePort, out getLicenseRequests, out getEngineRequests);
				if (!getEngineRequests && !getLicenseRequests)
					throw new ApplicationException("The administration database does not configure this computer as processing \nrequests of any kind.");
				thePort = Convert.ToInt32(portStr);
				Log.LogMessage(String.Format("Listening on port {0} as specified by the command line.", thePort));
			}
			else
			{
				// Port number not specified on the command line: use value from
				// the administration database.
				GetParamsFromAdminDatabase(out thePort, out getLicenseRequests, out getEngineRequests);
				if (!getEngineRequests && !getLicenseRequests)
					throw new ApplicationException("The administration database does not configure this computer as processing \nrequests of any kind.");

				// An empty database port leaves thePort at 0, which stops startup below.
				if (thePort > 0)
					Log.LogMessage(String.Format("Listening on port {0} as specified in the administration database.", thePort));
			}

			// Start listening:

			if (thePort == 0)
				throw new ApplicationException("The port on which listening is not defined.");

			TcpChannel channel = new TcpChannel(thePort);
			ChannelServices.RegisterChannel(channel);

			if (getLicenseRequests)
			{
				// As a license server, the executable must keep its name and must not run next to licenseserver.exe.
				FileInfo selfInfo = new FileInfo(typeof(Program).Assembly.Location.ToString());
				if (string.Compare(selfInfo.Name, schedlistenerexe, true) != 0)
					throw new ApplicationException("You must not rename the executable.");

				if (IsOtherLicenseServerRunning(licenseserverexe))
				{
					string cantUse = String.Format("On a given computer, at a time, you can't use both '{0}' and '{1}' as a license server.", schedlistenerexe, licenseserverexe);
					throw new ApplicationException(cantUse);
				}

				// Singleton mode: one ServerSideLicenseServer instance serves every client.
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServerSideLicenseServer),
					"SchedulerLicenseServer", WellKnownObjectMode.Singleton);
				Log.LogMessage("Listening for license requests.");
			}

			if (getEngineRequests)
			{
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServerSideJobServer),
					"SchedulerJobServer", WellKnownObjectMode.Singleton);
				Log.LogMessage("Listening for engine requests.");
			}
		}
		catch (Exception ex)
		{
			Log.LogError(ex.Message);
			Environment.Exit(1);
		}
	}

	[DllImport("Datarules", CharSet = CharSet.Ansi)]
	public static extern void GetAdminDBConfigParams(
		 StringBuilder prmEngineServerHost
		,int           prmEngineServerHostBufferLen
		,StringBuilder prmLicenseServerHost
		,int           prmLicenseServerHostBufferLen
		,StringBuilder prmSchedServerPort
		,int           prmSchedServerPortBufferLen
		);

	[DllImport("Datarules", CharSet = CharSet.Ansi)]
	private static extern void ApplyAdminDBOneShot(StringBuilder prmReturnMessage, int prmBufLen);

	~ServerImpl()
	{
		Dispose(true);
	}

	public void Dispose()
	{
		Dispose(false);
	}

	private void Dispose(bool finalizing)
	{
		// Unregisters every channel in the process, not only the one Start registered.
		foreach (IChannel channel in ChannelServices.RegisteredChannels)
			ChannelServices.UnregisterChannel(channel);

		if (!finalizing)
			GC.SuppressFinalize(this);
	}

	private void GetParamsFromAdminDatabase(out int port, out bool licenseRequests, out bool engineRequests)
	{
		StringBuilder engineServerHost    = new StringBuilder(250);
		StringBuilder licenseServerHost   = new StringBuilder(250);
		StringBuilder listenPort          = new StringBuilder(250);

		// Host names from the database are compared case-insensitively with this machine's name.
		string thisHost = Environment.MachineName.ToLower();
		GetAdminDBConfigParams(engineServerHost,    engineServerHost.Capacity, 
							   licenseServerHost,   licenseServerHost.Capacity,
							   listenPort,          listenPort.Capacity);

		engineRequests	= engineServerHost.ToString().ToLower()  == thisHost;
		licenseRequests = licenseServerHost.ToString().ToLower() == thisHost;

		port = 0;
		string portStr = listenPort.ToString();
		// The port is parsed only when this computer has a role; an empty value leaves it at 0.
		if (engineRequests || licenseRequests)
			if (portStr.Length > 0)
				port = Convert.ToInt32(portStr);
	}

	private static bool IsOtherLicenseServerRunning(string otherLicenseServer)
	{
		Process[] running = Process.GetProcesses();
		foreach (Process proc in running)
			if (String.Compare(otherLicenseServer, proc.ProcessName + ".exe", true) == 0)
				return true;

		return false;
	}
}
}
