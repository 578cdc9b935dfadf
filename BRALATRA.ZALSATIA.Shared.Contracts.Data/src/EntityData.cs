/*
 * Describes one entity found in text: display text, id, type and offsets, person name fields, and
 * a story string. It also holds many company fields such as ABN, ACN, class, type, status,
 * registration, renewal and cancellation dates and former names. Every member is a string.
 */
using System.Runtime.Serialization;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data;

[DataContract(Name = "EntityData", Namespace = "")]
public class EntityData
{
    [DataMember(Order = 1)]
    public string Display { get; set; }

    [DataMember(Order = 2)]
    public string Id { get; set; }

    [DataMember(Order = 3)]
    public string EntityType { get; set; }

    [DataMember(Order = 4)]
    public string Offsets { get; set; }

    [DataMember(Order = 5)]
    public string FirstName { get; set; }

    [DataMember(Order = 6)]
    public string LastName { get; set; }

    [DataMember(Order = 7)]
    public string Story { get; set; }

    [DataMember(Order = 8)]
    public string ABN { get; set; }

    [DataMember(Order = 9)]
    public string ACN { get; set; }

    [DataMember(Order = 10)]
    public string Class { get; set; }

    [DataMember(Order = 11)]
    public string CompanyType { get; set; }

    [DataMember(Order = 12)]
    public string CurrentNameStartDate { get; set; }

    [DataMember(Order = 13)]
    public string DateOfRegistration { get; set; }

    [DataMember(Order = 14)]
    public string DisplayName { get; set; }

    [DataMember(Order = 15)]
    public string FormerNames { get; set; }

    [DataMember(Order = 16)]
    public string ModifiedSinceLastReport { get; set; }

    [DataMember(Order = 17)]
    public string PreviousStateOfRegistration { get; set; }

    [DataMember(Order = 18)]
    public string Status { get; set; }

    [DataMember(Order = 19)]
    public string SubClass { get; set; }

    [DataMember(Order = 20)]
    public string TypeName { get; set; }

    [DataMember(Order = 21)]
    public string UserText { get; set; }

    [DataMember(Order = 22)]
    public string StateRegistrationNumber { get; set; }

    /// <summary>
    /// No member uses Order 23. Only relative order matters, so the gap leaves the output unchanged
    /// and BusinessNameStatus still follows StateRegistrationNumber.
    /// </summary>
    [DataMember(Order = 24)]
    public string BusinessNameStatus { get; set; }

    [DataMember(Order = 25)]
    public string DateOfCancellation { get; set; }

    [DataMember(Order = 26)]
    public string FormerStateNumber { get; set; }

    [DataMember(Order = 27)]
    public string RenewalDate { get; set; }

    [DataMember(Order = 28)]
    public string CompanyDate { get; set; }

    [DataMember(Order = 29)]
    public string CompanyURL { get; set; }

    /// <summary>
    /// Every member is a string, and strings are immutable, so this shallow copy acts as an
    /// independent copy: setting a property on either object leaves the other unchanged. The class
    /// does not implement ICloneable, so this method is reached only through the EntityData type
    /// itself.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
}
