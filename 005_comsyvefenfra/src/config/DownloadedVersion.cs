/*
 * Holds the version string of downloaded config files, which Config reads into CurrentVersion.
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.config
{
	public class DownloadedVersion : ConfigFile
	{
		public string downloadedVersion;
	
		public DownloadedVersion( string downloadedVersion )
		{
			this.downloadedVersion = downloadedVersion;
		}

		public static string Path = "downloadedVersion";
	}
}
