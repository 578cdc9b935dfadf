using System;
using System.Text;
using System.Collections.Specialized;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Manager
{
    public class TelbenoLinkInfo
    {
        public TelbenoLinkInfo()
        {
        }

        public TelbenoLinkInfo(TelbenoLinkType linkType)
            : this()
        {
            try
            {
                LinkType = linkType;
            }
            catch (Exception oEx)
            {
                AddInTrace.WriteException(oEx);
            }

            return;
        }

        /// <summary>
        /// Runs the type-only constructor first, then sets Id.
        /// </summary>
        public TelbenoLinkInfo(TelbenoLinkType linkType, string id) : this(linkType)
        {
            try
            {
                Id = id;
            }
            catch (Exception oEx)
            {
                AddInTrace.WriteException(oEx);
            }

            return;
        }

        /// <summary>
        /// Chains through the id constructor, so type, id and URL all end up set.
        /// </summary>
        public TelbenoLinkInfo(TelbenoLinkType linkType, string id, string telbenoLink) : this(linkType, id)
        {
            try
            {
                Url = telbenoLink;
            }
            catch (Exception oEx)
            {
                AddInTrace.WriteException(oEx);
            }

            return;
        }

        /// <summary>
        /// Chains to the id constructor rather than the URL one. It then sets Url and SignalIndex
        /// itself, between trace calls that log entry and exit.
        /// </summary>
        public TelbenoLinkInfo(TelbenoLinkType linkType, string id, string telbenoLink, int signalIndex)
            : this(linkType, id)
        {
            try
            {
                AddInTrace.LogMethodEntry(".ctor", @"C:\Main\Source\BRALATRA.ZALSATIA.LA.Client\Telbeno.ZALSATIA.Manager\Client\TelbenoLinkInfo.cs", 194);
                using (new MethodEntryLogger(".ctor", @"C:\Main\Source\BRALATRA.ZALSATIA.LA.Client\Telbeno.ZALSATIA.Manager\Client\TelbenoLinkInfo.cs"))
                {
                    Url = telbenoLink;
                    SignalIndex = signalIndex;
                }
            }
            catch (Exception oEx)
            {
                AddInTrace.LogMethodExit(".ctor", @"C:\Main\Source\BRALATRA.ZALSATIA.LA.Client\Telbeno.ZALSATIA.Manager\Client\TelbenoLinkInfo.cs");
                AddInTrace.WriteException(oEx);
            }
            finally
            {
                AddInTrace.LogMethodExit(".ctor", @"C:\Main\Source\BRALATRA.ZALSATIA.LA.Client\Telbeno.ZALSATIA.Manager\Client\TelbenoLinkInfo.cs");
            }
            return;
        }

        /// <summary>
        /// This static method creates a new Telbeno Link Info class using
        /// a specified memento.
        /// </summary>
        /// <param name="memento">
        /// A string containing the Telbeno Link contents of a custom
        /// document property
        /// </param>
        /// <returns>
        /// The new Telbeno Link Info class.
        /// </returns>
        public static TelbenoLinkInfo GetLinkInfo(string memento)
        {
            try
            {
                // Starts from the parameterless constructor, so any property missing from the
                // memento keeps its default: SignalIndex 0, and null for the strings.
                TelbenoLinkInfo links = new TelbenoLinkInfo();
                
                // A null or empty memento leaves the new object empty, and it is still returned.
                links.LoadFromMemento(memento);
                return links;

            }
            catch (Exception oEx)
            {
                AddInTrace.WriteException( oEx);
                return null;
            }
        }

        public TelbenoLinkType LinkType
        {
            get;set;
        }

        public string Id
        {
            get;
            set;
        }

        public string Url
        {
            get;set;
        }

        public int SignalIndex
        {
            get;set;
        }

        /// <summary>
        /// StringDictionary compares keys without regard to case, so "court" and "COURT" name the
        /// same entry.
        /// </summary>
        StringDictionary _customProperties = new StringDictionary();

        public StringDictionary CustomProperties
        {
            get
            {
                return _customProperties;
            }
        }

        public string LinkMemento
        {
            get
            {
                // Built afresh on every read, so it always reflects the current property values.
                return GetLinkMemento();
            }
        }

        private string GetLinkMemento()
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("LX://");
                sb.Append("TYPE="); 

                // Type codes are CIT for Citation, SIG for Signal and ENT for Entity; anything
                // else is written as INV.
                switch (LinkType)
                {
                    case TelbenoLinkType.Citation:
                        sb.Append("CIT");
                        break;
                    case TelbenoLinkType.Signal:
                        sb.Append("SIG");
                        break;
                    case TelbenoLinkType.Entity:
                        sb.Append("ENT");
                        break;
                    default:
                        sb.Append("INV");
                        break;
                }
                sb.Append(";");

                // URL-encoding keeps ';' and '=' inside a value from being read as separators
                // during parsing; e.g. Id "a b;c" is written as "Id=a+b%3bc;".
                string strId = System.Web.HttpUtility.UrlEncode(Id);

                sb.Append("Id=" + strId);
                sb.Append(";");

                // SignalIndex is always written, including 0, while URL is written only when it is
                // non-empty.
                sb.Append("SignalIndex=" + SignalIndex.ToString());
                sb.Append(";");
                if (!String.IsNullOrEmpty(Url))
                {
                    string strUrl = System.Web.HttpUtility.UrlEncode(Url);
                    sb.Append("URL=" + strUrl);
                    sb.Append(";");
                }

                foreach (string key in CustomProperties.Keys)
                {
                    string strKey = key.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
                    if ( strKey.Equals("TYPE") || strKey.Equals("ID") ||strKey.Equals("URL") )
                        continue;
                    string strProp = System.Web.HttpUtility.UrlEncode(CustomProperties[key]);
                    sb.Append( strKey+ "=" + strProp);
                    sb.Append(";");
                }

                return sb.ToString();
            }
            catch (Exception oEx)
            {
                AddInTrace.WriteException(oEx);
                return null;
            }
        }

        public void LoadFromMemento(string memento)
        {
            try
            {
                if (String.IsNullOrEmpty(memento))
                    return;

                int index = "LX://".Length;
                int len = memento.Length;

                // A memento shorter than the prefix is ignored. One exactly as long yields empty
                // content and therefore no items.
                if (index > len)
                    return;

                string content = memento.Substring(index, len - index);

                // RemoveEmptyEntries drops empty pieces, such as the one after the final ';'.
                string[] items = content.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string item in items)
                {
                    // Only the first two pieces are used. An item with an empty value, such as
                    // "URL=", splits into one piece and is ignored, so that property keeps its
                    // current value.
                    string[] sides = item.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                    if (sides.Length >= 2)
                    {
                        string key = sides[0];
                        string value = sides[1];

                        // Keys are matched with case: only "TYPE", "Id", "URL" and "SignalIndex"
                        // are recognised. Any other key, e.g. "COURT", goes to CustomProperties.
                        switch (key)
                        {
                            case "TYPE":
                                switch (value)
                                {
                                    case "CIT":
                                        LinkType = TelbenoLinkType.Citation;
                                        break;
                                    case "SIG":
                                        LinkType = TelbenoLinkType.Signal;
                                        break;
                                    case "ENT":
                                        LinkType = TelbenoLinkType.Entity;
                                        break;
                                    default:
                                        // An unrecognised type code sets TelbenoLinkInvalid rather
                                        // than keeping the earlier type.
                                        LinkType = TelbenoLinkType.TelbenoLinkInvalid;
                                        break;
                                }
                                break;
                            case "Id":
                                string strId = System.Web.HttpUtility.UrlDecode(value);
                                Id = strId;
                                break;
                            case "URL":
                                string strUrl = System.Web.HttpUtility.UrlDecode(value);
                                Url = strUrl;
                                break;
                            case "SignalIndex":
                                int signalIndex = 0;
                                // A value that does not parse as an integer gives SignalIndex 0.
                                if (!Int32.TryParse(System.Web.HttpUtility.UrlDecode(value), out signalIndex))
                                {
                                    signalIndex = 0;
                                }
                                SignalIndex = signalIndex;
                                break;
                            default:
                                // When a custom key repeats, the first value is kept and later
                                // ones are dropped. The check ignores case because
                                // StringDictionary keys do.
                                if (!CustomProperties.ContainsKey(key))
                                {
                                    string strProp = System.Web.HttpUtility.UrlDecode(value);
                                    CustomProperties.Add(key, strProp);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                // Parsing stops at the first error, and properties already set from earlier items
                // stay set.
                AddInTrace.WriteException( oEx);
            }
        }
    }
}
