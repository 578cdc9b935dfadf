/*
 * Same cluster map as its base, except that Load builds each cluster as a
 * ReferenceDefinitionCluster through the overridden CreateNewCluster factory.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class ReferenceToDefinitionReferenceClusterMap : ReferenceToReferenceClusterMap
    {
        protected override ReferenceCluster CreateNewCluster(List<ISequentialTokenPlus> tokens, TokenToReferenceMap tokenToReferenceMap)
        {
            return new ReferenceDefinitionCluster(tokens, tokenToReferenceMap);
        }
    }
}
