/*
 * Groups token numbers by their type string, and each type holds one TokenNumbers collection that
 * is created when the first number of that type arrives. Add files each number under its type. The
 * lookups then report which type can start a sequence, whether any of a set of types is present,
 * and the least significant number or the whole collection for a type.
 */
using System;
using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public class TokenNumbersByTypeCache : Dictionary<String, TokenNumbers>
    {
        /// <summary>
        /// Returns false for a null argument, and also when anything thrown while adding is caught,
        /// so callers learn only success or failure.
        /// </summary>
        public virtual Boolean Add(TokenNumber tokenNumber)
        {
            Boolean Result = false;

            try
            {
                if (tokenNumber != null)
                {
                    TokenNumbers oTokenNumbers;

                    if (TryGetValue(tokenNumber.Type, out oTokenNumbers) == false)
                    {
                        oTokenNumbers = new TokenNumbers();
                        // This calls the dictionary's two-argument Add, not this method, and the
                        // key cannot clash because TryGetValue has just missed.
                        Add(tokenNumber.Type, oTokenNumbers);
                    }

                    oTokenNumbers.Add(tokenNumber);

                    Result = true;
                }
            }
            catch
            {
            }

            return Result;
        }

        public String GetTypeOfStartingValue()
        {
            // Dictionary enumeration order is unspecified, so when several types can come first,
            // this code does not fix which one is returned; an empty cache returns null.
            foreach (KeyValuePair<String, TokenNumbers> type in this)
            {
                if ((type.Value.CanBeFirst() == true))
                {
                    return type.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true as soon as any given key is present here, and false for a null or empty
        /// collection.
        /// </summary>
        public Boolean HasType(Dictionary<String, TokenNumbers>.KeyCollection types)
        {
            if (types != null)
            {
                foreach(String type in types)
                {
                    if (ContainsKey(type) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public Boolean GetValue(String type, out Decimal value)
        {
            // Decimal.MinValue is the out value when the type is absent, so callers must check the
            // returned flag before using it.
            value = Decimal.MinValue;

            TokenNumbers oTokenNumbers;

            if (TryGetValue(type, out oTokenNumbers) == true)
            {
                value = oTokenNumbers.GetLeastSignificantNumber();

                return true;
            }

            return false;
        }

        public TokenNumbers GetNumbers(String type)
        {
            TokenNumbers oTokenNumbers;

            if (TryGetValue(type, out oTokenNumbers) == true)
            {
                return oTokenNumbers;
            }

            return null;
        }
    }
}
