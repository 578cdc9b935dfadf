/*
 * Two reflection and serialisation helpers: one writes any data contract object as UTF-8 XML text,
 * the other reads an enum value's Description attribute.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace Minerex.Common.Utilities {

    public static class SharedObjectHelpers {

        public static String DataContractToString(object item) {
            var stream = new MemoryStream();
            // serialize in original format
            var ser = new DataContractSerializer(item.GetType());
            ser.WriteObject(stream, item);
            var utf8 = new UTF8Encoding().GetString(stream.ToArray());
            stream.Dispose();
            return utf8;
            
        }

        public static String GetEnumDescription(Enum value)
        {
            // Looks up the enum field named by the value. If the field has no
            // DescriptionAttribute, the value's name is used.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString())
               .GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

    }

}
