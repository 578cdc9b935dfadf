namespace Symenex.XmlParser
{
    public partial class XmlParserData
    {
    }
}
