using Symenex.NaturalLanguageProcessor.Locations.US;
using Symenex.Common;

namespace Symenex.NaturalLanguageProcessor
{
    /// <summary>
    /// Holds one legislation act reference; all three values are set once in the constructor and
    /// can't be changed from outside afterwards.
    /// </summary>
    public class UkLegislationAct
    {
        public string ActName { get; private set; }
        public string Id { get; private set; }
        public string ActType { get; private set; }

        /// <param name="actName">The extended name for the act</param>
        /// <param name="id">the short name for the act</param>
        /// <param name="actType">'ukpga', 'uksi', 'asp' etc. - 
        /// https://www.legislation.gov.uk/help#uri</param>
        public UkLegislationAct(string actName, string id, string actType)
        {
            this.ActName = actName;
            this.Id = id;
            this.ActType = actType;
        }
    }
}
