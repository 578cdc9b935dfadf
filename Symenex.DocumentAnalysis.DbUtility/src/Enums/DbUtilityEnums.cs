/*
 * Declares the enums for the product and the database mode, with None as zero in each, so unset
 * fields default to None.
 */
#region using
#endregion

namespace Symenex.DocumentAnalysis.DbUtility.Enums
{
    class DbUtilityEnums
    {

    }

    public enum EProduct
    {
        None = 0,
        ContractCompanion = 1,
        WritingCompanion= 2
    }

    public enum EUtilityMode
    {
        None = 0,
        SQL = 1,
        SQLite = 2
    }
}
