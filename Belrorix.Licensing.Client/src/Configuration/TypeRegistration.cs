/*
 * Records one mapping from a requested type to the concrete type that is built for it, together
 * with an optional creation callback or a prebuilt instance.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Belrorix.Licensing.Client.Configuration
{
    internal class TypeRegistration
    {
        public TypeRegistration(Type desiredType,
                                Type concreteType,
                                Action<object> onCreation = null,
                                object concreteInstance = null)
        {
            this.DesiredType = desiredType;
            this.ConcreteType = concreteType;
            this.ConcreteInstance = concreteInstance;
            this.OnCreation = onCreation;
        }

        public Type DesiredType { get; }

        public Type ConcreteType { get; }

        public object ConcreteInstance { get; }

        public ConstructorInfo Constructor
        {
            get
            {
                // First throws InvalidOperationException when the concrete type has no public
                // constructor, for example when an interface is registered as its own concrete
                // type.
                return this.ConcreteType.GetConstructors().First();
            }
        }

        public Action<object> OnCreation { get; }
    }
}
