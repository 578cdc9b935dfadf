using System.Xml.Linq;

namespace Telbeno.Zalsatia.CommunicationModel
{
    /// <summary>A jurisdiction (the default jurisdiction preference) as passed to the panes.</summary>
    public class Jurisdiction
    {
        public Jurisdiction(XElement jurisdictionElement)
        {
            JurisdictionElement = jurisdictionElement;
        }

        public XElement JurisdictionElement { get; private set; }
    }

}
