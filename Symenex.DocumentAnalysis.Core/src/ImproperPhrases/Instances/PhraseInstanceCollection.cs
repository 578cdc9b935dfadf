/*
 * A typed collection of the instances found for one phrase; both constructors hand the phrase and
 * either a starting capacity (zero by default) or existing instances to the shared base
 * collection.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Subjects.Instances;

namespace Symenex.DocumentAnalysis.Core.ImproperPhrases.Instances
{
    internal class PhraseInstanceCollection : BaseSubjectInstanceCollection<IPhrase, IPhraseInstance>, IPhraseInstanceCollection
    {
        public PhraseInstanceCollection(IPhrase subject, int initialCapacity = 0)
            : base(subject, initialCapacity)
        {
        }

        public PhraseInstanceCollection(IPhrase subject, IEnumerable<IPhraseInstance> collection)
            : base(subject, collection)
        {
        }
    }
}
