using System.Runtime.Serialization;

namespace Minerex.Common.Data
{
  public static class LevStructs
  {
    [DataContract]
    public struct ColorCodedResult
    {
      [DataMember]
      public string lexeme;
      [DataMember]
      public ColorEnum colorForWord;
      public ColorCodedResult(string t,ColorEnum c)
      {
        lexeme = t;
        colorForWord = c;
      }
    }

    /// <summary>
    /// The contract name "Color" is part of the serialized form. Renaming it breaks both ends of
    /// the exchange.
    /// </summary>
    [DataContract(Name = "Color")] //Need to keep the name Color so that it doesn't conflict with another color enum.
    public enum ColorEnum
    {
      /// <summary>
      /// Enum members serialize by name, so renaming one changes the data on the wire.
      /// </summary>
      [EnumMember]
      Black,

      [EnumMember]
      Red,

      [EnumMember]
      Green,

      [EnumMember]
      Yellow
    }
  }
}
