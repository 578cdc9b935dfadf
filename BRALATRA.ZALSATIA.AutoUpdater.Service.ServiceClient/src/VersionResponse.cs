/*
 * Holds one version reply as five plain read/write properties, each a pass-through to its own
 * private field with no checks, so any value, null strings included, is kept as given.
 */
using System;
using System.Xml.Serialization;

namespace BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper
{
    public class VersionResponse
    {
        string applicationID;
        public string ApplicationID
        {
            get
            {
                return applicationID;
            }

            set
            {
                applicationID = value;
            }
        }

        /// <summary>
        /// An int that stays 0 until set, so a reply that never assigns it looks the same as one
        /// whose status is 0.
        /// </summary>
        int statusID;
        public int StatusID
        {
            get
            {
                return statusID;
            }

            set
            {
                statusID = value;
            }
        }

        string version;
        public string Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }

        string uRL;
        public string URL
        {
            get
            {
                return uRL;
            }

            set
            {
                uRL = value;
            }
        }
        string output;
        public string Output
        {
            get
            {
                return output;
            }

            set
            {
                output = value;
            }
        }
    }
}
