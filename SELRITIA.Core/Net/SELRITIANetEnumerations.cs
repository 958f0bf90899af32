/*
 * InternetConnectionState values are bit flags tested with bitwise AND, while the other enums
 * count up from zero.
 */
namespace Intel.SELRITIA.Net
{
	public enum InternetConnectionState
	{
		Modem        =1,
		LAN          =2,
		Proxy        =4,
		Offline      =32,
		Configured   =64
	}


	public enum IntelDownloadCategoryEnum
	{
		BIOS,
		Driver,
		SoftwareApplications,
		other
	}

	public enum IntelFileTypeCode
	{
		BioFile,
		DownloadFileAttachment,
		Readme,
		ReleaseNotes,
		DriverUrl,
		Other
	}
}
