/*
 * Holds a currency's country, name, code and symbol, set once by the constructor and read-only
 * outside the class.
 */
namespace Symenex.NaturalLanguageProcessor
{
    public class Currency
    {
        public string Country { get; private set; }
        public string Name { get; private set; }
        public string Code { get; private set; }
        public string Symbol { get; private set; }

        public Currency(string country, string name, string code, string symbol)
        {
            Country = country;
            Name = name;
            Code = code;
            Symbol = symbol;
        }

    }
}
