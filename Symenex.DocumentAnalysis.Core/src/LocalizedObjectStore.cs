/*
 * Lazily creates and caches one ILocalizable instance per type and analysis language, so repeated
 * requests for the same pair get the same object.
 */
using System;
using System.Collections.Generic;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core
{
    public class LocalizedObjectStore
    {
        private readonly Dictionary<ObjectKey, ILocalizable> _objectsByAnalysisLanguageAndType = new Dictionary<ObjectKey, ILocalizable>();

        public T GetMatcher<T>(string analysisLanguage) where T : class, ILocalizable, new()
        {
            // A null language is keyed and stored as "EN", so null and "EN" share one instance.
            if (analysisLanguage == null)
                analysisLanguage = "EN";

            ObjectKey key = new ObjectKey(typeof (T), analysisLanguage);

            ILocalizable matcher;
            if (!_objectsByAnalysisLanguageAndType.TryGetValue(key, out matcher))
            {
                T determinedMatcher = new T();
                determinedMatcher.AnalysisLanguage = analysisLanguage;
                matcher = (ILocalizable) determinedMatcher;
                _objectsByAnalysisLanguageAndType[key] = matcher;
            }

            // The stored object was created as T under typeof(T), so this cast returns it.
            return matcher as T;
        }

        /// <summary>
        /// Key equality comes from the struct's default field-wise comparison of Type and
        /// AnalysisLanguage, so language strings match case-sensitively.
        /// </summary>
        protected struct ObjectKey
        {
            public Type Type;
            public string AnalysisLanguage;
            public ObjectKey(Type type, string analysisLanguage)
            {
                Type = type;
                AnalysisLanguage = analysisLanguage;
            }
        }
    }
}
