/*
 * FieldMark is a serializable pair of an id and a mark type, and FieldInfo pairs a field code with
 * a flag saying whether field data comes with it.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class FieldMark
    {
        public FieldMark(int id, EFieldMarkType type)
        {
            Id = id;
            Type = type;
        }
        /// <summary>
        /// An Id of 0 is left out of the serialized form, but Type is always written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Id { get; private set; }
        [DataMember]
        public EFieldMarkType Type { get; private set; }
    }
    public class FieldInfo
    {
        public FieldInfo(EFieldCode fldCode, bool withFldData)
        {
            FieldCode = fldCode;
            WithFldData = withFldData;
        }
        public EFieldCode FieldCode { get; private set; }
        public bool WithFldData { get; private set; }
    }
}
