using System;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
	/// <summary>
	/// This type has no constructor, so Instrumentationdata is null unless it is set or received.
	/// ReleaseDate and EndOfLifeDate are non-nullable DateTime values and read as DateTime.MinValue
	/// when not supplied. MandatoryUpgrade reads false when absent, so a missing flag looks the
	/// same as an optional upgrade. All version members are strings, so comparing them as text
	/// orders "10.0" before "2.0"; parse them before comparing. ResponseCode is an int that
	/// defaults to 0. The meaning of each code is set by the service, not by this type.
	/// </summary>
	[DataContract(Name = "VcmResponse", Namespace = "")]
    public class VcmResponse
    {
        /// <summary>
        ///  This contains the Response code indicating Warning, Information, Success or other messages for the request made.
        /// </summary>
        [DataMember(Name = "ResponseCode", Order = 1)]
        public int ResponseCode { get; set; }
		/// <summary>
		///  This contains the Application ID for which the version control request has been made.
		/// </summary>
		[DataMember(Name = "ApplicationID", Order = 2)]
		public string ApplicationID { get; set; }
		/// <summary>
		///  This contains the Major Version of the application installed at the client.
		/// </summary>
		[DataMember(Name = "ApplicationMajorVersion", Order = 3)]
		public string ApplicationMajorVersion { get; set; }
		/// <summary>
		///  This contains the Minor Version of the application installed at the client.
		/// </summary>
		[DataMember(Name = "ApplicationMinorVersion", Order = 4)]
		public string ApplicationMinorVersion { get; set; }
		/// <summary>
		///  This contains the Major Version of the configuration installed at the client.
		/// </summary>
		[DataMember(Name = "ConfigMajorVersion", Order = 5)]
		public string ConfigMajorVersion { get; set; }
		/// <summary>
		///  This contains the Minor Version of the configuration installed at the client.
		/// </summary>
		[DataMember(Name = "ConfigMinorVersion", Order = 6)]
		public string ConfigMinorVersion { get; set; }
		/// <summary>
		///  This contains the Application Data for the application installed at the client.
		/// </summary>
		[DataMember(Name = "ApplicationData", Order = 7)]
		public string ApplicationData { get; set; }
		/// <summary>
		///  This contains the Release Date of application.
		/// </summary>
		[DataMember(Name = "ReleaseDate", Order = 8)]
		public DateTime ReleaseDate { get; set; }
		/// <summary>
		///  This contains the application install file name.
		/// </summary>
		[DataMember(Name = "InstallFileName", Order = 9)]
        public String InstallFileName { get; set; }

        /// <summary>
        ///  This contains the application install display name.
        /// </summary>
        [DataMember(Name = "InstallDisplayFileName", Order = 10)]
        public String InstallDisplayFileName { get; set; }

        /// <summary>
        /// This contains the application install URL.
        /// </summary>
        [DataMember(Name = "InstallURL", Order = 11)]
        public String InstallURL { get; set; }

        /// <summary>
        /// This contains the status of the VCM response.
        /// </summary>
        [DataMember(Name = "Status", Order = 12)]
        public String Status { get; set; }

        /// <summary>
        /// This indicates if the upgrade is mandatory or not.
        /// </summary>
        [DataMember(Name = "MandatoryUpgrade", Order = 13)]
        public Boolean MandatoryUpgrade { get; set; }

        /// <summary>
        /// This contains the end of life date for the application.
        /// </summary>
        [DataMember(Name = "EndOfLifeDate", Order = 14)]
        public DateTime EndOfLifeDate { get; set; }

        /// <summary>
        /// Gets or sets the VCM config data
        /// </summary>
        [DataMember(Name = "VcmConfig", Order = 15)]
        public string VcmConfig { get; set; }
        /// <summary>
        /// Gets or sets the Instrumentationdata for VcmResponse
        /// </summary>
        [DataMember(Name = "Instrumentationdata", Order = 16)]
        public InstrumentationDataRequest Instrumentationdata { get; set; }
    }
}
