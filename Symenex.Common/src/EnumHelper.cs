/*
 * Lists the values of an enum type and finds the value whose StringValueAttribute text equals a
 * given string. GetEnumByStringValue walks the list built by EnumToList and reads each member's
 * text through the StringValue extension.
 */
using System;
using System.Collections.Generic;

namespace Symenex.Common {
  public static class EnumHelper {

    //-----------------------------------------------------------------------------------------------

    public static IEnumerable<TEnum> EnumToList<TEnum>() {
      Type type = typeof(TEnum);
      // Only a type whose direct base is Enum passes, so any other type argument throws before any
      // values are read.
      if (type.BaseType != typeof(Enum))
        throw new ArgumentException("TEnum must be of type System.Enum");
      List<TEnum> enumValList = new List<TEnum>();
      Array vals = Enum.GetValues(type);
      foreach (var item in vals) {
        enumValList.Add((TEnum) Enum.Parse(type, item.ToString()));
      }
      return enumValList;
    }

    public static TEnum GetEnumByStringValue<TEnum>(string stringValue) {
      foreach (TEnum item in EnumToList<TEnum>()) {
        // A member without the attribute yields null here, so a null stringValue matches the first
        // such member.
        var value = (item as Enum).StringValue();
        if (stringValue == value) {
          return item;
        }
      }
      // With no match, default(TEnum) is returned, which is the zero value whether or not the enum
      // declares a member for it.
      return default(TEnum);
    }

    //-----------------------------------------------------------------------------------------------

  }

}
