using System;

namespace Symenex.Common {

  public static class EnumExtensions { // See: http://stackoverflow.com/questions/25537665/how-to-string-value-of-enum-attributes

    /// <summary>
    /// Returns null when the member has no StringValueAttribute.
    /// </summary>
    public static string StringValue(this Enum value) {
      // Get the type
      Type type = value.GetType();
      // Get FieldInfo for this type
      System.Reflection.FieldInfo fieldInfo = type.GetField(value.ToString());
      // Get the stringvalue attributes
      StringValueAttribute[] attribs = fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false) as StringValueAttribute[];
      // Return the first if there was a match.
      return (attribs.Length > 0) ? attribs[0].StringValue : null;
    }

  }

  public class StringValueAttribute : Attribute {

    public string StringValue { get; protected set; }

    public StringValueAttribute(string value) {
      StringValue = value;
    }

  }

}
