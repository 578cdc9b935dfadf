/*
 * Holds a user's feature entitlements as boolean flags plus a customer id, and builds them three
 * ways: by parsing a comma-separated list of numeric tokens, by deserializing entitlement XML with
 * DataContractSerializer, or from fixed default sets. DocTools and WorkFolders are computed, each
 * reading true when its own backing flag or any related sub-flag is set. Entitlement and
 * EntitlementValue keep raw input and are not serialized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace BRALATRA.ZALSATIA.Shared.Contracts.Data
{
    [DataContract(Name = "UserEntitlement", Namespace = "")]
    public class UserEntitlement
    {
        [DataMember(Name = "Litigation", Order = 1)]
        public bool Litigation { set; get; }
        [DataMember(Name = "Transactional", Order = 2)]
        public bool Transactional { set; get; }
        [DataMember(Name = "ClientValidationFlag", Order = 3)]
        public bool ClientValidationFlag { set; get; }
        [DataMember(Name = "PinEvents", Order = 4)]
        public bool PinEvents { set; get; }
        [DataMember(Name = "PDFImport", Order = 5)]
        public bool PDFImport { set; get; }

        /// <summary>
        /// Backing value only: the DocTools getter ORs it with CheckCiteFormat, CheckQuotes and
        /// TableOfAuthorities, so setting DocTools false still reads true while any of those is
        /// set. Serialization writes the computed value, and reading it back stores it here, so
        /// after a round trip DocTools stays true even if the three sub-flags are later cleared.
        /// </summary>
        private bool _docTools;
        [DataMember(Name = "DocTools", Order = 6)]
        public bool DocTools { get { return _docTools || CheckCiteFormat || CheckQuotes || TableOfAuthorities; }
            set { _docTools = value; } }

        [DataMember(Name = "CheckCiteFormat", Order = 7)]
        public bool CheckCiteFormat { set; get; }
        [DataMember(Name = "CheckQuotes", Order = 8)]
        public bool CheckQuotes { get; set; }
        [DataMember(Name = "TableOfAuthorities", Order = 9)]
        public bool TableOfAuthorities { get; set; }
        [DataMember(Name = "LsaFirm", Order = 10)]
        public bool LsaFirm { get; set; }
        [DataMember(Name = "CustomerId", Order = 11)]
        public string CustomerId { get; set; }
        
        /// <summary>
        /// Same pattern as DocTools: WorkFolders reads true when this field, UploadFile or
        /// OpenFolders is true, and a deserialized true lands here.
        /// </summary>
        private bool _workFolders;
        [DataMember(Name = "WorkFolders", Order = 12)]
        public bool WorkFolders { get { return _workFolders || UploadFile || OpenFolders; }
            set { _workFolders = value; } }

        [DataMember(Name = "EagleEye", Order = 13)]
        public bool EagleEye { get; set; }
        [DataMember(Name = "LPA", Order = 14)]
        public bool LPA { get; set; }
        [DataMember(Name = "LPAOnly", Order = 15)]
        public bool LPAOnly { get; set; }
        [DataMember(Name = "WordRakeWord", Order = 16)]
        public bool WordRakeWord { get; set; }
        [DataMember(Name = "FindAll", Order = 17)]
        public bool FindAll { get; set; }
        [DataMember(Name = "GCD", Order = 18)]
        public bool GCD { get; set; }
        [DataMember(Name = "LinkToCites", Order = 19)]
        public bool LinkToCites { get; set; }
        [DataMember(Name = "Cases", Order = 20)]
        public bool Cases { get; set; }
        [DataMember(Name = "Bpm", Order = 21)]
        public bool Bpm { get; set; }
        [DataMember(Name = "OpenFolders", Order = 22)]
        public bool OpenFolders { get; set; }
        [DataMember(Name = "UploadFile", Order = 23)]
        public bool UploadFile { get; set; }
        [DataMember(Name = "LPASearch", Order = 24)]
        public bool LPASearch { get; set; }
        [DataMember(Name = "LPAForms", Order = 25)]
        public bool LPAForms { get; set; }
        [DataMember(Name = "MarketTerms", Order = 26)]
        public bool MarketTerms { get; set; }
        [DataMember(Name = "WordRakeOutlook", Order = 27)]
        public bool WordRakeOutlook { get; set; }
        [DataMember(Name = "MyComputer", Order = 28)]
        public bool MyComputer { get; set; }
        [DataMember(Name = "ClauseBank", Order = 29)]
        public bool ClauseBank { get; set; }
        [DataMember(Name = "Matters", Order = 30)]
        public bool Matters { get; set; }
        [DataMember(Name = "TelbenoAdvance", Order = 31)]
        public bool TelbenoAdvance { get; set; }
        [DataMember(Name = "Dropbox", Order =32)]
        public bool Dropbox { get; set; }
        /// <summary>
        /// Entitlement and EntitlementValue have no DataMember, so XML deserialization leaves both
        /// null; among the factories here only the token parser and CreateDefaultInstance fill
        /// them.
        /// </summary>
        public string Entitlement { get; set; }
        public string EntitlementValue { get; set; }

        /// <summary>
        /// Builds flags from entitlementValue, a comma-separated token list; entitlement is stored
        /// as given and not interpreted. Tokens only switch flags on, apart from clearing LPAOnly,
        /// so duplicates and order do not change the result.
        /// </summary>
        public static UserEntitlement CreateInstance(string entitlement,string entitlementValue)
        {
            // Null and empty both throw ArgumentNullException naming the parameter.
            if (string.IsNullOrEmpty(entitlement))
            {
                throw new ArgumentNullException(@"entitlement");
            }
            if (string.IsNullOrEmpty(entitlementValue))
            {
                throw new ArgumentNullException(@"entitlementValue");
            }
            // LPAOnly starts true and stays true unless a Litigation or Transactional token
            // appears.
            var userEntitlement = new UserEntitlement {Entitlement = entitlement,EntitlementValue = entitlementValue,LPAOnly = true};
            // Empty entries are dropped but spaces are not trimmed: "1000530,,1500636" yields two
            // tokens, while " 1500636" keeps its space and matches no case.
            var tokenArray = entitlementValue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var term in tokenArray)
            {
                // Matching is exact and ordinal. For "1000530,1500636" the loop sets Litigation,
                // clears LPAOnly and sets CheckQuotes, so DocTools also reads true.
                switch (term)
                {
                    case "1000150":
                        userEntitlement.WorkFolders = true;
                        break;
                    case "1512323":
                        userEntitlement.Dropbox = true;
                        break;
                    case "1000158":
                        userEntitlement.ClientValidationFlag = true;
                        break;
                    // This token sets all four document-tool flags, though DocTools would read
                    // true from the other three alone.
                    case "1000529":
                        userEntitlement.DocTools = true;
                        userEntitlement.CheckCiteFormat = true;
                        userEntitlement.CheckQuotes = true;
                        userEntitlement.TableOfAuthorities = true;
                        break;
                    // This token and the Transactional one both clear LPAOnly, and nothing sets it
                    // back to true.
                    case "1000530":
                        userEntitlement.Litigation = true;
                        userEntitlement.LPAOnly = false;
                        break;
                    case "1000531":
                        userEntitlement.PinEvents = true;
                        break;
                    case "1000532":
                        userEntitlement.Transactional = true;
                        userEntitlement.LPAOnly = false;
                        break;
                    case "1000533":
                        userEntitlement.PDFImport = true;
                        break;
                    case "1500636":
                        userEntitlement.CheckQuotes = true;
                        break;
                    case "1500637":
                        userEntitlement.TableOfAuthorities = true;
                        break;
                    case "1500638":
                        userEntitlement.CheckCiteFormat = true;
                        break;
                    case "1001012":
                        userEntitlement.LsaFirm = true;
                        break;
                    case "1511533":
                    case "1512419":
                        userEntitlement.EagleEye = true;
                        break;
                    case "1517143":
                        userEntitlement.ClauseBank = true;
                        break;
                    case "1511534":
                    case "1513492":
                        userEntitlement.WordRakeWord = true;
                        break;
                    case "1517164":
                        userEntitlement.WordRakeOutlook = true;
                        break;
                    // Thirteen tokens map to LPA alone; setting LPA does not touch LPAOnly.
                    case "1013003":
                    case "1000570":
                    case "1000572":
                    case "1013000":
                    case "1000574":
                    case "1013004":
                    case "1013001":
                    case "1000573":
                    case "1013002":
                    case "1000575":
                    case "1013006":
                    case "1013005":
                    case "1000571":
                        userEntitlement.LPA = true;
                        break;
                    // Unrecognized tokens are ignored, so a list of only unknown tokens gives an
                    // instance with just LPAOnly set.
                    default:
                        break;
                }
            }
            return userEntitlement;
        }

        /// <summary>
        /// Deserializes a UserEntitlement from XML and turns every failure, including null or empty
        /// input, malformed XML or a root other than UserEntitlement in no namespace, into a null
        /// result instead of an exception.
        /// </summary>
        public static UserEntitlement CreateInstance(string entitlementXml)
        {
            var userEntitlement = new UserEntitlement();
            try
            {
                if (string.IsNullOrEmpty(entitlementXml))
                {
                    return null;
                }
                // DTD processing is prohibited and no resolver is set, so a document containing a
                // DTD throws and the method returns null.
                var xmlReader = new XmlTextReader(new StringReader(entitlementXml)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                // The serializer sets properties without running a constructor; flags absent from
                // the XML stay false, and computed DocTools and WorkFolders values are stored into
                // their backing fields.
                userEntitlement = (UserEntitlement)new DataContractSerializer(typeof(UserEntitlement)).ReadObject(xmlReader);

            }
            catch (Exception)
            {
                return null;

            }
            return userEntitlement;
        }
        /// <summary>
        /// The listed EntitlementValue tokens, parsed by the first CreateInstance, give the same
        /// flags: Litigation, Transactional, PDFImport and PinEvents, with LPAOnly false.
        /// </summary>
        public static UserEntitlement CreateDefaultInstance()
        {
            return new UserEntitlement {Litigation = true, PinEvents = true, Transactional = true, PDFImport = true,
                Entitlement = "Litigation &amp; Transactional" , EntitlementValue = "1000530,1000532,1000533,1000531"};

        }

        /// <summary>
        /// Sets the same four core flags plus six feature flags, but leaves Entitlement and
        /// EntitlementValue null and LPAOnly false.
        /// </summary>
        public static UserEntitlement CreateFeatureDefaultInstance()
        {
            return new UserEntitlement { Litigation = true, PinEvents = true, Transactional = true, PDFImport = true,
                FindAll = true,GCD = true,LinkToCites = true,Cases = true,Bpm = true,MyComputer = true};
        }
    }
}
