/*
 * Resolves a single type from the first registration whose desired type matches. A preset
 * ConcreteInstance is returned as it is. Otherwise the registered constructor is invoked with
 * arguments from ResolveParameters, and the new object is tracked by the lifetime and passed to
 * OnCreation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrorix.Licensing.Client.Configuration
{
    internal class SimpleResolver : Resolver
    {
        public SimpleResolver(IEnumerable<TypeRegistration> registrations) : base(
            registrations) { }

        protected override object Resolve(Type type, Lifetime lifetime)
        {
            try
            {
                // With duplicate registrations the earliest one wins. First throws
                // InvalidOperationException when none match, and the catch turns that into
                // ArgumentException.
                var registration = this.Registrations
                    .First(x => x.DesiredType == type);

                // A preset instance is shared: it is not added to the lifetime, and OnCreation is
                // not called for it.
                if (registration.ConcreteInstance != null)
                {
                    return registration.ConcreteInstance;
                }

                var parameters = ResolveParameters(
                    registration.Constructor,
                    lifetime
                );
                var ret = registration.Constructor.Invoke(parameters);
                lifetime.Add(ret);
                registration.OnCreation?.Invoke(ret);
                return ret;
            }
            catch (InvalidOperationException)
            {
                // The catch wraps the whole block, so an InvalidOperationException raised by a
                // constructor, a nested resolution or OnCreation is also reported as a missing
                // registration.
                throw new ArgumentException(
                    $"There is no registered concrete type for desired type {type}"
                );
            }
        }

        protected override TDesired Cast<TDesired>(object obj) => (TDesired) obj;
    }
}
