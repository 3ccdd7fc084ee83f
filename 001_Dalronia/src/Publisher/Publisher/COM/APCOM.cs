/*
 * Exposes the publishing API to COM as a serviced component implementing IAPCOM. Each method
 * passes its arguments unchanged to the matching static member of APConfig, APDestination,
 * APSource or APEngine and returns that result. The component holds no state of its own, so
 * licence setup through Init and the order of calls follow the static engine's rules.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.EnterpriseServices;

using Dalronia.Publisher;
using Dalronia.Core;

namespace Dalronia.Publisher.Publisher.COM
{
	[Guid("0F1096A6-7CA4-4654-99F9-815DEA7EAAA5")]
	[EventTrackingEnabled(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class APCOM : ServicedComponent, IAPCOM
	{

		/// <summary>
		/// COM activation needs a public parameterless constructor.
		/// </summary>
		public APCOM() {}

		#region IAPCOM Members

		public APConfig CreateConfig(string configPath)
		{
			return APConfig.Create(configPath);
		}

		public APDestination CreateDestination(string path,
			APDestinationFormat outputFormat, APConfig config)
		{
			return APDestination.Create(path, outputFormat, config);
		}

		public APLog AddBackground(APSource source, APDestination destination, int fromPage, int toPage, bool useOnlyFirstPage, double level)
		{
			return APEngine.AddBackground(source, destination, fromPage, toPage, useOnlyFirstPage, level);
		}

		public APLog Append(APSource source, APDestination destination)
		{
			return APEngine.Append(source, destination);
		}

		public string GetLicenceInfo()
		{
			return APEngine.GetLicenceInfo();
		}
	
		public void Init(string serialKey)
		{
			APEngine.Init(serialKey);
		}

		# region Соответствие нового/старого

		/// <summary>
		/// This is the instance-level form of APSource.Create for COM clients, which cannot call
		/// static members.
		/// </summary>
		public APSource CreateSource(string uri, APSourceFormat inputFormat)
		{
			return APSource.Create(uri, inputFormat);
		}

		#endregion

		#endregion
	}
}
