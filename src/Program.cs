using System;
using System.ServiceProcess;
using System.Text;
using System.IO;
using System.Configuration.Install;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using System.Runtime.InteropServices;

namespace SchedListener_
{
class Program
{
	[DllImport("Datarules", CharSet = CharSet.Ansi)]
	private static extern void SetSocketLicenseServerConnectionParams(
		string prmHost,
		string prmPort,
		StringBuilder errorMsgBuffer,
		int    errorMsgBufferLen);

	/// <summary>
	/// Install and uninstall are checked before the working-directory test, so they work from any
	/// directory. Help is checked after it, so /? run from the system directory takes the service
	/// path.
	/// </summary>
	static void Main(string[] args)
	{
		string argValue;

		// '/install' or '/uninstall' ?

		if (GetCmdLineArgValue("install", args, out argValue))
		{
			// Install the service.
			Install(true, false);
		}
		else if (GetCmdLineArgValue("uninstall", args, out argValue))
		{
			// Uninstall the service.
			bool clearLicenseHost = false;
			// Only consulted when uninstalling; /install ignores it.
			if (GetCmdLineArgValue("clearlicensehost", args, out argValue))
				clearLicenseHost = true;

			Install(false, clearLicenseHost);
		}
		else if (Environment.CurrentDirectory == Environment.SystemDirectory)
		{
			// Need this check to start the program as a service.

			ServiceBase.Run(new ServerService());
		}
		else if (GetCmdLineArgValue("?", args, out argValue) || GetCmdLineArgValue("help", args, out argValue))
		{
			// Show usage
			ShowUsage();
		}
		else														
		{
			// Console mode runs until Enter is pressed, then unregisters the channels.
			ServerImpl server = new ServerImpl(); // program: listens for connecting clients.
			try
			{
				server.Start(args);
				Console.WriteLine("Press Enter to terminate...");
				Console.ReadLine();
			}
			finally
			{
				if (server != null)
					server.Dispose();
			}
		}
	}

	/// <param name="arg"> argument to look for without the leading '-' or '/'.</param>
	/// <param name="cmdLineArgs"> command line arguments. </param>
	/// <param name="val"> If command line argument was found, the portion
	///                    of the command line argument after the argument name.</param>
	/// <returns> 
	/// TRUE only if the command line argument 'arg' was found.
	/// </returns>

	public static bool GetCmdLineArgValue(string arg, string[] cmdLineArgs, out string val)
	{
		// Case-insensitive prefix match; the first argument that fits wins. With arg "port:",
		// "/PORT:3412" gives val "3412", and "/installx" also matches "install". arg must be lower
		// case.
		foreach (string commandLineArg in cmdLineArgs)
		{
			string lowerCaseArg = commandLineArg.ToLower();
			if ((lowerCaseArg.StartsWith("/" + arg) || lowerCaseArg.StartsWith("-" + arg)))
			{
				val = lowerCaseArg.Substring(1 + arg.Length, lowerCaseArg.Length - (arg.Length + 1));
				return true;
			}
		}
		val = null;
		return false;
	}

	//
	// Prints out usage message.
	//

	private static void ShowUsage()
	{
		FileInfo selfInfo = new FileInfo(typeof(Program).Assembly.Location.ToString());

		Console.WriteLine(string.Format(
@"
Usage: {0} [/? | /help | /port:<port no> | /install |
                         /uninstall [/clearlicensehost]]

Example: {0} /port:3412

 - If ""/port:<port no>"" is not specified, the port number is got from the
   administration database (table m_config).

 - Don't start this executable with ""{1}"" as the working
   directory, otherwise it will try to start as a service.

 - To register this executable as a service, use the following command:
   {0} /install

 - To unregister this executable (if registred as a service):
   {0} /uninstall

 - To unregister this executable (if registred as a service) and also clear
   the license server host configuration in the administration database:
   {0} /uninstall /clearlicensehost
",
			selfInfo.Name,
			Environment.SystemDirectory));
	}

	private static void Install(bool install, bool clearLicenseHost)
	{
		try
		{
			// Four arguments for install; uninstall appends "/u" as a fifth.
			int numArgs = install ? 4 : 5;
			string[] args = new string[numArgs];
			args[0] = "/logfile=";
			args[1] = "/LogToConsole=true";
			args[2] = "/ShowCallStack";
			args[3] = typeof(Program).Assembly.Location;
			if (!install)
				// Uninstall
				args[4] = "/u";

			ManagedInstallerClass.InstallHelper(args);
		}
		catch (Exception exp)
		{
			// Installer failures are only logged, so the license host is still cleared afterwards.
			Log.LogMessage(exp.Message);
		}

		if (clearLicenseHost)
		{
			StringBuilder engineServerHost    = new StringBuilder(250);
			StringBuilder licenseServerHost   = new StringBuilder(250);
			StringBuilder listenPort          = new StringBuilder(250);

			ServerImpl.GetAdminDBConfigParams(engineServerHost,    engineServerHost.Capacity,
											  licenseServerHost,   licenseServerHost.Capacity,
											  listenPort,          listenPort.Capacity);

			StringBuilder errorMessage = new StringBuilder(250);
			// An empty host is passed with the current port, so only the license server host is
			// cleared. Any error is thrown out of Main uncaught.
			SetSocketLicenseServerConnectionParams("" , listenPort.ToString(), errorMessage, errorMessage.Capacity);

			if (errorMessage.ToString().Length > 0)
				throw new ApplicationException(errorMessage.ToString());
		}
	}
}
}
