/*
 * Declares two private NumberingFactory enums whose members count up from zero: Index, Pattern,
 * Text and Level, LevelFull, LevelPattern.
 */
using System;
using System.Xml.XPath;
using Symenex.DocumentAnalysis.Core.Common.Properties;

namespace Symenex.DocumentAnalysis.Core.Common
{
	public partial class NumberingFactory
	{
        private enum ERequestedLevelMap { Index = 0, Pattern, Text };
        private enum ERequestedLevelTextMap { Level = 0, LevelFull, LevelPattern };
	}
}
