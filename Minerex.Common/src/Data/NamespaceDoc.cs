namespace Minerex.Common.Data
{
  /// <summary>
  /// Common.Data Namespace
  /// 
  /// The Common.Data namespace houses constants and structures used for citation and quotation processing.
  /// </summary>
  internal class NamespaceDoc
  {
  }
}
