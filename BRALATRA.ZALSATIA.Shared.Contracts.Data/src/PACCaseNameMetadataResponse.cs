/*
 * Holds case name metadata and keeps each normalized name string paired with an array of its
 * character codes. Assigning NormalizedCaseName or NormalizedCoreCaseName rebuilds the matching
 * array. This happens both in code and during deserialization, which goes through the setters. The
 * arrays are derived state and are not data members themselves.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "PACCaseNameMetadataResponse", Namespace = "")]
public class PACCaseNameMetadataResponse
{
    private string _normalizedCaseName;

    [DataMember(Order = 1)]
    public int ID { get; set; }

    [DataMember(Order = 2)]
    public string Title { get; set; }

    [DataMember(Order = 3)]
    public string CaseName { get; set; }

    [DataMember(Order = 4)]
    public string NormalizedCaseName
    {
        get => _normalizedCaseName;
        set
        {
            _normalizedCaseName = value;
            // For example, assigning "Ab" stores the string and sets NormalizedCaseNameArray to
            // [65, 98].
            NormalizedCaseNameArray = ToIntArray(value);
        }
    }

    [DataMember(Order = 5)]
    public string PGuid { get; set; }

    [DataMember(Order = 6)]
    public string Modifier { get; set; }

    [DataMember(Order = 7)]
    public string CoreCaseName { get; set; }

    /// <summary>
    /// Backing store for NormalizedCoreCaseName. Assigning it directly skips the array rebuild,
    /// leaving NormalizedCoreCaseNameArray out of step.
    /// </summary>
    public string _normalizedCoreCaseName { get; set; }

    [DataMember(Order = 8)]
    public string NormalizedCoreCaseName
    {
        get => _normalizedCoreCaseName;
        set
        {
            _normalizedCoreCaseName = value;
            NormalizedCoreCaseNameArray = ToIntArray(value);
        }
    }

    public int[] NormalizedCaseNameArray { get; set; }

    public int[] NormalizedCoreCaseNameArray { get; set; }

    /// <summary>
    /// Maps each UTF-16 code unit to its numeric value. Null is treated as empty and yields an
    /// empty array, so an array is non-null once its setter has run.
    /// </summary>
    private static int[] ToIntArray(string input) => (input ?? string.Empty).ToCharArray().Select(x => (int)x).ToArray();
}
