/*
 * Builds objects from type registrations by reflection. ForType returns an EnumerableResolver when
 * the wanted type is IEnumerable<T> and a SimpleResolver for anything else. Subclasses supply
 * Resolve and Cast. ResolveParameters fills each constructor parameter by choosing a resolver for
 * that parameter's type, and it passes the same Lifetime down, so one resolution shares one
 * Lifetime throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrorix.Licensing.Client.Configuration
{
    internal abstract class Resolver
    {
        protected readonly IEnumerable<TypeRegistration> Registrations;

        protected Resolver(IEnumerable<TypeRegistration> registrations)
        {
            this.Registrations = registrations;
        }

        protected abstract object Resolve(Type type, Lifetime lifetime);

        public static Resolver ForType<TDesired>(IEnumerable<TypeRegistration> registrations)
        {
            return ForType(typeof(TDesired), registrations);
        }

        private static Resolver ForType(Type type, IEnumerable<TypeRegistration> registrations)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return new EnumerableResolver(registrations);
            }

            return new SimpleResolver(registrations);
        }

        public TDesired Resolve<TDesired>(Lifetime lifetime)
        {
            Type type = typeof(TDesired);

            object resolve = this.Resolve(type, lifetime);

            return this.Cast<TDesired>(resolve);
        }

        protected abstract TDesired Cast<TDesired>(object obj);

        protected object[] ResolveParameters(System.Reflection.ConstructorInfo constructorInfo, Lifetime lifetime)
        {
            // An optional parameter with no matching registration receives Type.Missing instead of
            // being resolved. A required parameter is always resolved, even when nothing is
            // registered for it.
            return constructorInfo.GetParameters()
                                  .Select(
                                      x =>
                                      x.IsOptional && !this.IsResolvable(x.ParameterType)
                                          ? Type.Missing
                                          : ForType(x.ParameterType, this.Registrations)
                                                .Resolve(x.ParameterType, lifetime))
                                  .ToArray();
        }

        private bool IsResolvable(Type type)
        {
            // For IEnumerable<T>, the check is made on T. For example, IEnumerable<IFoo> counts as
            // resolvable when any registration has DesiredType IFoo.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return IsResolvable(type.GenericTypeArguments.Single());
            }

            // Types are matched only by exact equality, so a registration for a base type or
            // interface does not cover other types.
            return this.Registrations.Any(x => x.DesiredType == type);
        }
    }
}
