/*
 * Base for all mappers. Subclasses supply only the in-place Map, and the overloads here create
 * each destination object and fill it through that method.
 */
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.AddIn.UI.Mappers
{
    public abstract class Mapper<TFrom, TTo> : IMapper<TFrom, TTo>
    {
        public abstract void Map(TFrom from, ref TTo to);

        public virtual TTo Map(TFrom instance)
        {
            // Activator needs a public parameterless constructor when TTo is a reference type.
            // When TTo is a value type, passing by ref lets Map's changes reach the returned
            // value.
            var dest = (TTo)System.Activator.CreateInstance(typeof(TTo));

            Map(instance, ref dest);

            return dest;
        }

        public virtual List<TTo> Map(List<TFrom> instances)
        {
            // A null list maps to null rather than to an empty list. Order is kept one-to-one, and
            // null elements are passed to Map as they are.
            if (instances == null)
            {
                return null;
            }

            var result = new List<TTo>();

            foreach (var instance in instances)
            {
                var dest = (TTo)System.Activator.CreateInstance(typeof(TTo));

                Map(instance, ref dest);

                result.Add(dest);
            }

            return result;
        }
    }
}
