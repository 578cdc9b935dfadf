/*
 * Binds an instance collection to the subject its instances belong to; the subject is required and
 * fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.Subjects.Instances
{
    internal abstract class BaseSubjectInstanceCollection<TSubject, TInstance> : BaseInstanceCollection<TInstance>, ISubjectInstanceCollection<TSubject, TInstance>
        where TSubject : ISubject
        where TInstance : ISubjectInstance
    {
        internal BaseSubjectInstanceCollection(TSubject subject, int initialCapacity = 0) : base(initialCapacity) 
        {
            SetSubjectChecked(subject);
        }
        internal BaseSubjectInstanceCollection(TSubject subject, IEnumerable<TInstance> collection) : base(collection) 
        {
            SetSubjectChecked(subject);
        }

        public TSubject Subject { get; private set; }

        /// <summary>
        /// Runs after the base constructor has built the list, so a null subject throws
        /// ArgumentNullException only after the items are copied; Subject has no other setter.
        /// </summary>
        private void SetSubjectChecked(TSubject subject)
        {
            if (subject == null)
            {
                throw new ArgumentNullException(nameof(subject));
            }
            Subject = subject;
        }
    }
}
