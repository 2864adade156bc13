namespace Zentevik.EvvaVex.Private.Base.Utilities
{
	/// <summary>Defines Operating System types</summary>
	public enum OperatingSystemInfo:int 
	{ 
		/// <summary>Unknown</summary>
		Unknown = 0,
		/// <summary>Windows95</summary>
		Windows95 = 1,
		/// <summary>Windows98</summary>
		Windows98 = 2,		
		/// <summary>WindowsME</summary>
		WindowsME = 3,
		/// <summary>WindowsNT</summary>
		WindowsNT = 4,
		/// <summary>Windows2000</summary>
		Windows2000 = 5,
		/// <summary>WindowsXP</summary>
		WindowsXP = 6,
		/// <summary>WindowsVista</summary>
		WindowsVista = 7,
		/// <summary>Windows7</summary>
		Windows7 = 8
	};
}
