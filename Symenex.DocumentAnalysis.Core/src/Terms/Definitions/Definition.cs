/*
 * Holds one detected definition: its token result, the DefinitionFormat it matched, and a flag for
 * the comma logic on definitions in the same line. All values are set once by the constructor.
 */
namespace Symenex.DocumentAnalysis.Core.Terms.Definitions
{
  using Symenex.NaturalLanguageProcessor;

  internal class Definition
	{
		public Definition(TokenResult definitionTokenResult, bool runCommaLogicForDefinitionsInLine, DefinitionFormat definitionFormat)
    {
      DefinitionTokenResult = definitionTokenResult;
      DefinitionFormat = definitionFormat;
      RunCommaLogicForDefinitionsInLine = runCommaLogicForDefinitionsInLine;
    }

    public TokenResult DefinitionTokenResult { get; private set; }

    public DefinitionFormat DefinitionFormat { get; private set; }

    public bool RunCommaLogicForDefinitionsInLine { get; private set; }
  }
}
