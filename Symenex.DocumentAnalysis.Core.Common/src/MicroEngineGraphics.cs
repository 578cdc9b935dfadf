/*
 * Data contract for the image data a tile refers to: a file name and id, the DataPng string and
 * the DataXaml bytes. EmitDefaultValue false leaves null members out of the serialized output.
 */
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class MicroEngineGraphics
    {
        [DataMember(EmitDefaultValue = false)] public string FileName { get; set; }

        [DataMember(EmitDefaultValue = false)] public string FileId { get; set; }

        [DataMember(EmitDefaultValue = false)] public string DataPng { get; set; }

        [DataMember(EmitDefaultValue = false)] public byte[] DataXaml { get; set; }
    }
}
