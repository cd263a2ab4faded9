// Stand-in for the native system plugin (SystemPlugin): answers the device name and OS version from the .NET runtime.
using System;
using PRIROVEL.Engine;

public class SystemPlugin : SingletonBehaviour<SystemPlugin>
{
	public string GetDeviceName()
	{
		return Environment.MachineName;
	}

	public string GetOsVersion()
	{
		return Environment.OSVersion.VersionString;
	}
}
