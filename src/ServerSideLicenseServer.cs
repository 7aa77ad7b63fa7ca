using System;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.InteropServices;

// Uses remoting to wrap the LicenseServer library.

namespace SchedListener_
{
using DORVODOR;

/// <summary>
/// Registered as a singleton, so one instance serves every client. Each method forwards to the
/// native LicenseServer library.
/// </summary>
class ServerSideLicenseServer : System.MarshalByRefObject, ISchedulerLicenseServer
{
	[DllImport("LicenseServer", EntryPoint = "GetServerDateTime")]
	private static extern double GetServerDateTime_();

	[DllImport("LicenseServer", EntryPoint = "GetServerTransaction2")]
	private static extern void GetServerTransaction_(string AClientID, StringBuilder ABufferTransaction, int bufferLen);

	[DllImport("LicenseServer", EntryPoint = "AddServerTransaction2")]
	private static extern void AddServerTransaction_(string AClientID, string ALicenceTransaction);

	[DllImport("LicenseServer", EntryPoint = "GetInfo2")]
	private static extern string GetInfo_(StringBuilder buffer, int bufferLen);

	[DllImport("LicenseServer", EntryPoint = "UseLicenseType2")]
	private static extern void UseLicenseType_(string AClientID, int ALicenseType);

	/// <summary>
	/// The remoting channel already carries the connection, so the parameters are ignored.
	/// </summary>
	public void Connect(string AMachine, string APort)
	{
		// nothing.
	}

	public double GetServerDateTime()
	{
		return GetServerDateTime_();
	}

	public string GetServerTransaction(string AClientID)
	{
		// Capacity is passed as the buffer length, giving the native side the 1024-character
		// limit.
		StringBuilder serverTransactions = new StringBuilder(1024);
		GetServerTransaction_(AClientID, serverTransactions, serverTransactions.Capacity);
		return serverTransactions.ToString();
	}

	public void AddServerTransaction(string AClientID, string ALicenceTransaction)
	{
		AddServerTransaction_(AClientID, ALicenceTransaction);
	}

	public string ValidateExtension(string AExtensionName)
	{
		// Returns the same text whatever the name.
		return "not used anymore";
	}

	public string GetInfo()
	{
		StringBuilder info = new StringBuilder(1024);
		GetInfo_(info, info.Capacity);
		return info.ToString();
	}

	public void UseLicenseType(string AClientID, int ALicenseType)
	{
		UseLicenseType_(AClientID, ALicenseType);
	}
}
}
