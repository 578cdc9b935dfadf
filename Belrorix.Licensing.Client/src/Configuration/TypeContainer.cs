/*
 * Keeps registrations in a list in call order and hands the whole list to Resolver on each Resolve
 * call. Duplicates are not rejected.
 */
using System;
using System.Collections.Generic;

namespace Belrorix.Licensing.Client.Configuration
{
    internal class TypeContainer
    {
        private readonly List<TypeRegistration> registeredTypes = new List<TypeRegistration>();

        public void Register<TDesired, TConcrete>()
        {
            this.registeredTypes.Add(new TypeRegistration(typeof(TDesired), typeof(TConcrete)));
        }

        public void Register<TDesired>()
        {
            this.Register<TDesired, TDesired>();
        }

        public void Register<TDesired, TConcrete>(Action<TDesired> onCreation)
        {
            this.registeredTypes.Add(new TypeRegistration(typeof(TDesired), typeof(TConcrete), ConvertActionType(onCreation)));
        }

        public void RegisterInstance<TDesired>(TDesired value)
        {
            // The instance is stored with its desired type as the concrete type as well.
            this.registeredTypes.Add(new TypeRegistration(typeof(TDesired), typeof(TDesired), null, value));
        }

        public TDesired Resolve<TDesired>(Lifetime lifetime = null)
        {
            // A call made without a lifetime gets a fresh Lifetime of its own.
            return Resolver.ForType<TDesired>(registeredTypes).Resolve<TDesired>(lifetime ?? new Lifetime());
        }

        private static Action<object> ConvertActionType<T>(Action<T> action)
        {
            // The cast to T throws InvalidCastException if the created object is not a T.
            return x => { action((T)x); };
        }
    }
}
