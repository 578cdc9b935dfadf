/*
 * Conditions an assertion can check, with explicit values 0 to 3.
 */
namespace Symenex.DocumentAnalysis.AddIn.UI.Properties
{
    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }
}
