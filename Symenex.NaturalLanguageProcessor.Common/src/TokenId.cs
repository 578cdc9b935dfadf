/*
 * Value identity for a token, made of its Id and the DocumentId it belongs to, and serializable as
 * a data contract with both members. Equality and ordering all go through the static CompareTo,
 * which sorts by DocumentId and then by Id, and puts null before any id. The operator overloads
 * cover TokenId and ITokenId operands in each order, so comparisons use values rather than
 * references. GetHashCode agrees with that equality, because equal ids have equal Id and
 * DocumentId.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContract(Namespace = "http://www.vendor.example/2015/shared")]
    public sealed class TokenId : ITokenId, IEquatable<ITokenId>, IComparable<ITokenId>, IEquatable<TokenId>, IComparable<TokenId>
    {
        #region Properties

        /// <summary>
        /// Both properties are data members, so they are the only state that is serialized.
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int DocumentId { get; set; }

        #endregion

        #region Constructors

        public TokenId()
        {
        }
        /// <summary>
        /// A null source leaves both values at 0.
        /// </summary>
        public TokenId(ITokenId source)
        {
            Copy(this, source);
        }
        /// <summary>
        /// DocumentId defaults to 0, so TokenId(5) equals TokenId(5, 0).
        /// </summary>
        public TokenId(int id, int documentId = 0)
        {
            Id = id;
            DocumentId = documentId;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Does nothing when either argument is null. Only Id and DocumentId are copied.
        /// </summary>
        public static void Copy(ITokenId destination, ITokenId source)
        {
            if (source != null && destination != null)
            {
                destination.Id = source.Id;
                destination.DocumentId = source.DocumentId;
            }
        }
        public void CopyTo(ITokenId destination)
        {
            Copy(destination, this);
        }
        /// <summary>
        /// The result equals a TokenId built with the parameterless constructor.
        /// </summary>
        public void Clear()
        {
            this.Id = 0;
            this.DocumentId = 0;
        }
        public override int GetHashCode()
        {
            return GetHashCode(this);
        }
        /// <summary>
        /// XOR of the two values, for example Id 5 and DocumentId 3 give 6, as do Id 6 and
        /// DocumentId 0. Such collisions are settled by Equals, which compares both fields. A null
        /// id hashes to 0.
        /// </summary>
        public static int GetHashCode(ITokenId obj)
        {
            return (obj == null) ? 0 : obj.Id ^ obj.DocumentId;
        }
        /// <summary>
        /// DocumentId decides first, for example (Doc 1, Id 9) sorts before (Doc 2, Id 0). Id only
        /// breaks ties.
        /// </summary>
        public static int CompareTo(ITokenId first, ITokenId second)
        {
            // The same reference, including two nulls, compares as 0 without reading any fields.
            if (!Object.ReferenceEquals(first, second))
            {
                if (first == null)
                {
                    return -1;
                }
                if (second == null)
                {
                    return 1;
                }
                if (first.DocumentId != second.DocumentId)
                {
                    if (first.DocumentId < second.DocumentId)
                    {
                        return -1;
                    }
                    return 1;
                }
                if (first.Id != second.Id)
                {
                    if (first.Id < second.Id)
                    {
                        return -1;
                    }
                    return 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// A non-ITokenId argument becomes null through "as", so the result is 1 and Equals(Object)
        /// gives false.
        /// </summary>
        public int CompareTo(Object obj)
        {
            return CompareTo(this, obj as ITokenId);
        }
        public override bool Equals(Object obj)
        {
            return CompareTo(this, obj as ITokenId) == 0;
        }
        public int CompareTo(ITokenId other)
        {
            return CompareTo(this, other);
        }
        public bool Equals(ITokenId other)
        {
            return CompareTo(this, other) == 0;
        }
        /// <summary>
        /// These overloads let a TokenId compare by value with an ITokenId-typed operand on the
        /// right. The matching set below covers the reverse order.
        /// </summary>
        public static bool operator <(TokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) < 0;
        }
        public static bool operator >(TokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) > 0;
        }
        public static bool operator <=(TokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) <= 0;
        }
        public static bool operator >=(TokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) >= 0;
        }
        public static bool operator ==(TokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) == 0;
        }
        public static bool operator !=(TokenId first, ITokenId second)
        {
            return TokenId.CompareTo(first, second) != 0;
        }
        public static bool operator <(ITokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) < 0;
        }
        public static bool operator >(ITokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) > 0;
        }
        public static bool operator <=(ITokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) <= 0;
        }
        public static bool operator >=(ITokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) >= 0;
        }
        public static bool operator ==(ITokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) == 0;
        }
        public static bool operator !=(ITokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) != 0;
        }
        public int CompareTo(TokenId other)
        {
            return CompareTo(this, other);
        }
        public bool Equals(TokenId other)
        {
            return CompareTo(this, other) == 0;
        }
        /// <summary>
        /// Two TokenId operands would match both mixed overloads equally, which would be ambiguous,
        /// so exact TokenId overloads are needed.
        /// </summary>
        public static bool operator <(TokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) < 0;
        }
        public static bool operator >(TokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) > 0;
        }
        public static bool operator <=(TokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) <= 0;
        }
        public static bool operator >=(TokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) >= 0;
        }
        public static bool operator ==(TokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) == 0;
        }
        public static bool operator !=(TokenId first, TokenId second)
        {
            return TokenId.CompareTo(first, second) != 0;
        }

        #endregion
    }
}
