/*
 * Resolves a request for IEnumerable<T> by building one new instance for each registration whose
 * desired type is T, then copying them into a List<T> that is returned as the requested type. Each
 * instance gets its constructor arguments from the base class's ResolveParameters with the same
 * lifetime. Each instance is also handed to that lifetime, so disposable ones are disposed with
 * it. ConcreteInstance and OnCreation on a registration are not used here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrorix.Licensing.Client.Configuration
{
    internal class EnumerableResolver : Resolver
    {
        public EnumerableResolver(IEnumerable<TypeRegistration> registrations) : base(
            registrations) { }

        /// <summary>
        /// Only IEnumerable&lt;&gt; types are accepted, so asking for List&lt;T&gt; or T[] throws
        /// ArgumentException. With no matching registrations the result is an empty T[].
        /// </summary>
        protected override object Resolve(Type type, Lifetime lifetime)
        {
            if (!type.IsGenericType ||
                type.GetGenericTypeDefinition() != typeof(IEnumerable<>))
            {
                throw new ArgumentException(
                    $"The {nameof(EnumerableResolver)} only handles {typeof(IEnumerable<>)}"
                );
            }

            var innerType = type.GenericTypeArguments.Single();

            var registrations = Registrations
                .Where(x => x.DesiredType == innerType)
                .Select(x => x.Constructor);

            // The registration query is lazy and runs twice, once for Count and once in the loop.
            // The indexed Select keeps registration order, e.g. two registrations of IFoo fill
            // slots 0 and 1 of an IFoo[2].
            var result = Array.CreateInstance(innerType, registrations.Count());

            foreach (var item in registrations.Select((x, i) => new { Constructor = x, Index = i }))
            {
                var parameters = ResolveParameters(item.Constructor, lifetime);
                var instance = item.Constructor.Invoke(parameters);
                lifetime.Add(instance);
                result.SetValue(instance, item.Index);
            }

            return result;
        }

        /// <summary>
        /// Copies the array into a List&lt;T&gt;, which implements IEnumerable&lt;T&gt;, so the
        /// final cast to TDesired succeeds. Items already of type T are added as they are; others
        /// go through Convert.ChangeType, which throws for values that cannot convert.
        /// </summary>
        protected override TDesired Cast<TDesired>(object obj)
        {

            var innerType = typeof(TDesired).GenericTypeArguments.Single();
            var list = (System.Collections.IList) Activator.CreateInstance(
                typeof(List<>).MakeGenericType(innerType)
            );

            foreach (var child in (System.Collections.IEnumerable) obj)
            {
                var cast = innerType.IsInstanceOfType(child) ? child : Convert.ChangeType(child, innerType);
                list.Add(cast);
            }

            return (TDesired) list;
        }
    }
}
