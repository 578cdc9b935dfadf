/*
 * Creates, classifies, finds and removes the Word hyperlinks that tie document text to citations,
 * signals and entities, and maps such links back to those objects. Citation, entity and most
 * signal links made here store a serialized TelbenoLinkInfo memento in the hyperlink's Target;
 * GetLinkType later parses that memento to sort each link into citation, signal, entity, broken or
 * foreign. Permanent links made by ShowHyperLink instead carry a real address and the fixed Target
 * "ZALSATIAPermLink". The Contains and Remove methods walk the first story of each story type and
 * classify every hyperlink; the Remove methods first collect matches into lists and delete them
 * afterwards, so the live Hyperlinks collection is not changed while it is being walked. The Get
 * methods match the memento Id against citation Start positions or entity Ids, and fall back to a
 * minimal object rebuilt from the memento. Most methods log and swallow their exceptions and
 * return false, null or nothing.
 */
namespace Telbeno.Zalsatia.Manager
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.ExceptionHandler;
    using Telbeno.Zalsatia.Logger;
    using MSWord = Microsoft.Office.Interop.Word;
    using System.Windows.Forms;

    /// <summary>
    /// Class TelbenoLinkManager.
    /// </summary>
    public static partial class TelbenoLinkManager
    {
        /// <summary>
        /// Gets the type of the link.
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <param name="isActiveDoc">if set to <c>true</c> [is active document].</param>
        /// <returns>TelbenoLinkType.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// hl
        /// </exception>
        public static TelbenoLinkType GetLinkType(MSWord.Hyperlink hl, bool isActiveDoc)
        {
            // Returns BrokenTelbenoLink when classification fails unexpectedly. A null hl also
            // ends up here, because the ArgumentNullException is caught and logged by the outer
            // catch.
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                try
                {
                    // A link with no Target cannot hold a memento, so it is reported as NotTelbeno
                    // without any parsing.
                    if (string.IsNullOrEmpty(hl.Target))
                    {
                        return TelbenoLinkType.NotTelbeno;
                    }
                    else
                    {
                        // Target is uppercased with the current culture before parsing, so
                        // GetLinkInfo always receives one casing here. The Get methods further
                        // down pass Target unchanged.
                        return TelbenoLinkInfo.GetLinkInfo(hl.Target.ToUpper(CultureInfo.CurrentCulture)).LinkType;
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // Reading Target can throw a COMException. For the active document the link
                    // counts as broken, which makes the Remove methods hand it to
                    // RemoveBrokenLink. For any other document it counts as NotTelbeno, so those
                    // methods leave it alone.
                    if(isActiveDoc)
                        {
                            return TelbenoLinkType.BrokenTelbenoLink; 
                        }
                        else
                        {
                            return TelbenoLinkType.NotTelbeno;
                        }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return TelbenoLinkType.BrokenTelbenoLink;
            }
        }

        /// <summary>
        /// Containses the telbeno citation and entity links.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns>bool.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// </exception>
        public static bool ContainsTelbenoCitationAndEntityLinks(MSWord._Document doc)
        {
            try
            {
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }

                // Computed once and passed to every GetLinkType call. It only changes how a link
                // whose Target throws a COMException is classified.
                bool isActiveDocument = ActiveDocumentCheck(doc);
                bool hasCitationLink = false;
                bool hasEntityLink = false;
                // Indexing StoryRanges by the enumerated range's StoryType reads the hyperlinks of
                // the first story of that type. Further stories of the same type, chained through
                // NextStoryRange, are not visited here or in the other walks of this form.
                foreach (MSWord.Range r in doc.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in doc.StoryRanges[storyType].Hyperlinks)
                    {
                        TelbenoLinkType lt = GetLinkType(hl, isActiveDocument);

                        if (lt == TelbenoLinkType.CitationOrSignal)
                        {
                            hasCitationLink = true;
                        }
                        else if (lt == TelbenoLinkType.Entity)
                        {
                            hasEntityLink = true;
                        }

                        // The break leaves only the current story's hyperlink loop. The outer loop
                        // still visits the remaining story types, but the result can no longer
                        // change.
                        if (hasCitationLink && hasEntityLink)
                        {
                            break;
                        }
                    }
                }

                // True only when both kinds were seen. For example, a document with three citation
                // links and no entity link returns false. Signal picture links, classified as
                // Signal, count towards neither kind.
                return (hasCitationLink && hasEntityLink);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Actives the document check.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>bool.</returns>
        private static bool ActiveDocumentCheck(MSWord._Document document)
        {
            try
            {
                // Tests the Active flag of the application's active window, not of a window
                // belonging to document, so the answer depends on which window currently has
                // focus. Any exception is logged at info level, and the method then returns false.
                if (document.Application.ActiveWindow.Active == true)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteInfo(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Containses the telbeno citation link.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns>bool.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// doc
        /// </exception>
        public static bool ContainsTelbenoCitationLink(MSWord._Document doc)
        {
            try
            {
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }

                bool isActiveDocument = ActiveDocumentCheck(doc);

                foreach (MSWord.Range r in doc.StoryRanges)
                {
                    var storyType = r.StoryType;
                    foreach (MSWord.Hyperlink hl in doc.StoryRanges[storyType].Hyperlinks)
                    {
                        // Returns on the first CitationOrSignal link found. Links classified as
                        // Signal, Entity or broken do not make this true.
                        if (GetLinkType(hl, isActiveDocument) == TelbenoLinkType.CitationOrSignal)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Containses the telbeno entity link.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns>bool.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// doc
        /// </exception>
        public static bool ContainsTelbenoEntityLink(MSWord._Document doc)
        {
            try
            {
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }

                bool isActiveDocument = ActiveDocumentCheck(doc);

                foreach (MSWord.Range r in doc.StoryRanges)
                {
                    var storyType = r.StoryType;


                    foreach (MSWord.Hyperlink hl in doc.StoryRanges[storyType].Hyperlinks)
                    {
                        // Returns on the first Entity link found. Citation, signal and broken
                        // links are passed over.
                        if (GetLinkType(hl, isActiveDocument) == TelbenoLinkType.Entity)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Containses the telbeno link.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns>bool.</returns>
        /// <exception cref="System.ArgumentNullException">doc</exception>
        public static bool ContainsTelbenoLink(MSWord._Document doc)
        {
            try
            {
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }

                foreach (MSWord.Range r in doc.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in doc.StoryRanges[storyType].Hyperlinks)
                    {
                        if (IsTelbenoLink(hl))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is telbeno link] [the specified hl].
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <returns><c>true</c> if [is telbeno link] [the specified hl]; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// hl
        /// </exception>
        public static bool IsTelbenoLink(MSWord.Hyperlink hl)
        {
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                try
                {
                    if (!string.IsNullOrEmpty(hl.Target) && hl.Target.ToUpper(CultureInfo.CurrentCulture).StartsWith("LX://", StringComparison.CurrentCulture))
                    {
                        return true;
                    }

                    return false;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Containses the any telbeno link.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns><c>true</c> if [contains any telbeno link] [the specified document]; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// doc
        /// </exception>
        public static bool ContainsAnyActionableLink(MSWord._Document doc)
        {
            try
            {
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }

                foreach (MSWord.Range r in doc.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in doc.StoryRanges[storyType].Hyperlinks)
                    {
                        // IsActionableLink returns true for a link whose Target throws a
                        // COMException. A single unreadable hyperlink is therefore enough to make
                        // this method return true.
                        if (IsActionableLink(hl))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }
        /// <summary>
        /// Scans the first story of each type for a permanent link as made by ShowHyperLink. Target
        /// is read without a COMException guard, so such an error ends the whole scan through the
        /// outer catch, and the method returns false.
        /// </summary>
        public static bool ContainsAnyZALSATIAPermLink(MSWord._Document doc)
        {
            try
            {
                if (doc == null)
                {
                    throw new ArgumentNullException("doc");
                }

                foreach (MSWord.Range r in doc.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in doc.StoryRanges[storyType].Hyperlinks)
                    {
                        // Permanent links are recognised by an exact, case-sensitive Target of
                        // "ZALSATIAPermLink", which ShowHyperLink sets as the sub-address.
                        if (hl.Target == "ZALSATIAPermLink")
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is actionable link] [the specified hl].
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <returns><c>true</c> if [is actionable link] [the specified hl]; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// hl
        /// </exception>
        public static bool IsActionableLink(MSWord.Hyperlink hl)
        {
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                try
                {
                    // Same prefix test as IsTelbenoLink. The one difference is the COMException
                    // branch below, which returns true, so an unreadable link still counts as
                    // actionable.
                    if (!string.IsNullOrEmpty(hl.Target) && hl.Target.ToUpper(CultureInfo.CurrentCulture).StartsWith("LX://", StringComparison.CurrentCulture))
                    {
                        return true;
                    }

                    return false;
                }
                catch(System.Runtime.InteropServices.COMException)
                {
                    return true;
                }
               
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the telbeno link for citation.
        /// </summary>
        /// <param name="cite">The cite.</param>
        /// <param name="allLinks">All links.</param>
        /// <returns>MSWord.Hyperlink.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// cite
        /// or
        /// allLinks
        /// </exception>
        public static MSWord.Hyperlink GetTelbenoLinkForCitation(ICitation cite, MSWord.Hyperlinks allLinks)
        {
            try
            {
                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                if (allLinks == null)
                {
                    throw new ArgumentNullException("allLinks");
                }

                MSWord.Hyperlink matchingHl = null;

                // Only CitationOrSignal links are compared; signal picture links are skipped.
                // Target is parsed as stored, without the uppercasing that GetLinkType applies.
                foreach (MSWord.Hyperlink hl in allLinks)
                {
                    var info = TelbenoLinkInfo.GetLinkInfo(hl.Target);

                    if (info.LinkType == TelbenoLinkType.CitationOrSignal)
                    {
                        // The memento Id is the citation's Start, as written by
                        // ConvertToCitationLink. For example, Id "120" matches a citation whose
                        // Start is 120, and the first such link wins. A non-numeric Id throws, and
                        // the outer catch then returns null for the whole search, even if a later
                        // link would have matched.
                        if (int.Parse(info.Id, CultureInfo.CurrentCulture) == cite.Start)
                        {
                            matchingHl = hl;
                            break;
                        }
                    }
                }

                return matchingHl;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the citation for telbeno link.
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <param name="citationSet">The citation set.</param>
        /// <param name="accessAlternateCitationSets">The access alternate citation sets.</param>
        /// <returns>ICitation.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// cite
        /// </exception>
        public static ICitation GetCitationForTelbenoLink(MSWord.Hyperlink hl, Collection<ICitation> citationSet, CitationSetProvider accessAlternateCitationSets)
        {
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                // Only CitationOrSignal links resolve here. Links classified as Signal return null
                // and are resolved through GetCitationForSignalLink instead.
                var info = TelbenoLinkInfo.GetLinkInfo(hl.Target);

                if (info.LinkType != TelbenoLinkType.CitationOrSignal)
                {
                    return null; 
                }
                else
                {
                    // The lookup order is the given set, then the set returned by the provider
                    // delegate, then a minimal citation rebuilt from the memento.
                    return GetCitationForTelbenoLink(info, citationSet, accessAlternateCitationSets);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the citation for signal link.
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <param name="citationSet">The citation set.</param>
        /// <returns>ICitation.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// cite
        /// </exception>
        public static ICitation GetCitationForSignalLink(MSWord.Hyperlink hl, Collection<ICitation> citationSet)
        {
            try
            {
                int signalIndex = 0;
                // No alternate provider is passed, so lookup is the given set followed by the
                // minimal rebuild. The signal index is discarded.
                return GetCitationForSignalLink(hl, citationSet, null, out signalIndex);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the citation for signal link.
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <param name="citationSet">The citation set.</param>
        /// <param name="accessAlternateCitationSets">The access alternate citation sets.</param>
        /// <param name="signalIndex">Index of the signal.</param>
        /// <returns>ICitation.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// cite
        /// </exception>
        public static ICitation GetCitationForSignalLink(MSWord.Hyperlink hl, Collection<ICitation> citationSet, CitationSetProvider accessAlternateCitationSets, out int signalIndex)
        {
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                var info = TelbenoLinkInfo.GetLinkInfo(hl.Target);
                // signalIndex is set from the memento before the type check. It is therefore
                // filled even when null is returned for a non-signal link, and it is reset to 0
                // only after an exception.
                signalIndex = info.SignalIndex;

                if (info.LinkType != TelbenoLinkType.Signal)
                {
                    return null;
                }
                else
                {
                    return GetCitationForTelbenoLink(info, citationSet, accessAlternateCitationSets);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                signalIndex = 0;
                return null;
            }
        }

        /// <summary>
        /// Gets the entity for entity link.
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <param name="entitySet">The entity set.</param>
        /// <returns>Entity.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// hl
        /// </exception>
        public static Entity GetEntityForEntityLink(MSWord.Hyperlink hl, Collection<Entity> entitySet)
        {
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                // Forwards with no alternate provider. The null check above makes a null hl log
                // here, before the overload is reached.
                return GetEntityForEntityLink(hl, entitySet, null);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the entity for entity link.
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <param name="entitySet">The entity set.</param>
        /// <param name="accessAlternateEntitySets">The access alternate entity sets.</param>
        /// <returns>Entity.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// hl
        /// </exception>
        public static Entity GetEntityForEntityLink(MSWord.Hyperlink hl, Collection<Entity> entitySet, EntitySetProvider accessAlternateEntitySets)
        {
            try
            {
                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                // Target is parsed without uppercasing. Any type other than Entity, including
                // broken or foreign links, yields null rather than a rebuilt entity.
                var info = TelbenoLinkInfo.GetLinkInfo(hl.Target);

                if (info.LinkType != TelbenoLinkType.Entity)
                {
                    return null;
                }

                return GetEntityForTelbenoLink(info, entitySet, accessAlternateEntitySets);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Converts the type of to citation link.
        /// </summary>
        /// <param name="cite">The cite.</param>
        /// <returns>System.String.</returns>
        public static string ConvertToCitationLink(ICitation cite)
        {
            if (cite == null)
            {
                return string.Empty;
            }

            // The Id is the citation's Start position, which is the key that GetCitationFromList
            // and GetTelbenoLinkForCitation match on. The DISPLAY property allows a minimal
            // citation to be rebuilt when the citation is no longer in any set.
            var info = new TelbenoLinkInfo(TelbenoLinkType.CitationOrSignal, cite.Start.ToString("G", CultureInfo.CurrentCulture), cite.CiteUrl);
           
            // Start is formatted with the "G" specifier, so Start 120 gives Id "120", which
            // GetCitationForTelbenoLink parses back with int.Parse.
            info.CustomProperties.Add("DISPLAY", cite.Display);

            return info.LinkMemento;
        }

        /// <summary>
        /// Converts to signal link.
        /// </summary>
        /// <param name="cite">The cite.</param>
        /// <returns>System.String.</returns>
        public static string ConvertToSignalLink(ICitation cite, BRALATRA.ZALSATIA.Shared.Contracts.Data.SignalListData signalData, int signalIndex)
        {
            if (cite == null)
            {
                return string.Empty;
            }

            // A null signalData leaves the memento URL empty. signalIndex records the entry's
            // position in cite.MultiSignalList, as computed by ShowMultiSignalLink, so each
            // picture of a multi-signal citation carries its own index.
            var info = new TelbenoLinkInfo(TelbenoLinkType.Signal, cite.Start.ToString("G", CultureInfo.CurrentCulture), signalData != null ? signalData.ShepardSignalReportUrl : string.Empty,signalIndex);

            info.CustomProperties.Add("DISPLAY", cite.Display);
            
            return info.LinkMemento;
        }

        /// <summary>
        /// Converts to signal link.
        /// </summary>
        /// <param name="cite">The cite.</param>
        /// <returns>System.String.</returns>
        public static string ConvertToSignalLink(ICitation cite)
        {
            if (cite == null)
            {
                return string.Empty;
            }

            // Carries no signal index, unlike the three-argument overload. ShowSignalLink and
            // ShowHyperLinkSignal use it for a single signal, and ShowMultiHyperLinkSignal uses it
            // for every signal of the list.
            var info = new TelbenoLinkInfo(TelbenoLinkType.Signal, cite.Start.ToString("G", CultureInfo.CurrentCulture), cite.ShepardReportUrl);
            
            info.CustomProperties.Add("DISPLAY", cite.Display);            

            return info.LinkMemento;
        }

        /// <summary>
        /// Converts to entity link.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>System.String.</returns>
        public static string ConvertToEntityLink(Entity entity)
        {
            if (entity == null)
            {
                return string.Empty;
            }

            // The entity's own string Id is the key, later matched with Equals in
            // GetEntityFromList. DISPLAY and ENTITYTYPE let GetBarebonesEntityFromLinkInfo rebuild
            // an Entity when none is found in any set.
            var info = new TelbenoLinkInfo(TelbenoLinkType.Entity, entity.Id);
            info.CustomProperties.Add("DISPLAY", entity.Display);
            info.CustomProperties.Add("ENTITYTYPE", entity.EntityType);

            return info.LinkMemento;
        }

        /// <summary>
        /// Removes all telbeno links.
        /// </summary>
        /// <param name="document">The document.</param>
        public static void RemoveAllTelbenoLinks(MSWord._Document document)
        {
            try
            {
                // Citation and signal links go first, then entity links. Each call walks and
                // classifies the document again, so broken links already unlinked by the first
                // call are not seen by the second.
                RemoveTelbenoCitationAndSignalLinks(document);
                RemoveTelbenoEntityLinks(document);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the telbeno citation and signal links.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">
        /// citationSet
        /// or
        /// document
        /// </exception>
        public static void RemoveTelbenoCitationAndSignalLinks(MSWord._Document document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                bool isActiveDocument = ActiveDocumentCheck(document);

                // Links are only collected during the walk. Deleting or unlinking them while the
                // Hyperlinks collection is being enumerated would change that collection under the
                // loop.
                var citationLinks = new List<MSWord.Hyperlink>();
                var signalLinks = new List<MSWord.Hyperlink>();
                var badLinks = new List<MSWord.Hyperlink>();

                foreach (MSWord.Range r in document.StoryRanges)
                {
                    // DoEvents lets pending Windows messages be processed between stories and
                    // between removals, so the Word UI keeps responding during a long pass.
                    System.Windows.Forms.Application.DoEvents();
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in document.StoryRanges[storyType].Hyperlinks)
                    {
                        TelbenoLinkType lt = GetLinkType(hl, isActiveDocument);

                        if (lt == TelbenoLinkType.CitationOrSignal)
                        {
                            citationLinks.Add(hl);
                        }
                        else if (lt == TelbenoLinkType.Signal)
                        {
                            signalLinks.Add(hl);
                        }
                        else if (lt == TelbenoLinkType.BrokenTelbenoLink)
                        {
                            badLinks.Add(hl);
                        }
                    }
                }

                // Broken links are repaired first, then citation links lose their link and border,
                // and signal links go last together with their picture and leading space.
                foreach (MSWord.Hyperlink bl in badLinks)
                {
                    System.Windows.Forms.Application.DoEvents();
                    RemoveBrokenLink(document, bl);
                }

                foreach (MSWord.Hyperlink citeLink in citationLinks)
                {
                    System.Windows.Forms.Application.DoEvents();
                    RemoveCitationLink(document, citeLink);
                }

                foreach (MSWord.Hyperlink signalLink in signalLinks)
                {
                    System.Windows.Forms.Application.DoEvents();
                    RemoveSignalLink(document, signalLink);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the append cited document links.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// </exception>
        public static void RemoveAppendCitedDocLinks(MSWord._Document document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                var appendixLinks = new List<MSWord.Hyperlink>();
                
                foreach (MSWord.Hyperlink hl in document.Hyperlinks)
                {
                    // Only the main text's Hyperlinks collection is searched, and the Target must
                    // equal "LinktoAppendixDoc" exactly, case included. Delete keeps the link
                    // text.
                    if (hl.Target == "LinktoAppendixDoc")
                        appendixLinks.Add(hl);
                }
                
                foreach (MSWord.Hyperlink hl in appendixLinks)
                {
                    hl.Delete();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        /// <summary>
        /// Removes the telbeno citation and signal hyper links.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// </exception>
        public static void RemoveTelbenoCitationAndSignalHyperLinks(MSWord._Document document, bool isLinkToCitesSignals = false)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                var citationLinks = new List<MSWord.Hyperlink>();
                var signalLinks = new List<MSWord.Hyperlink>();
                // The collection is read again on every outer pass, but the foreach keeps
                // enumerating the collection taken before the loop started. The re-read value is
                // used only for the inner index lookup.
                MSWord.StoryRanges storyRanges = document.StoryRanges;

                // Flag to identify the hyperlinks to be removed from "Link to Citationator.
                bool removeLink = true;

                foreach (MSWord.Range r in storyRanges)
                {
                    storyRanges = document.StoryRanges;
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in storyRanges[storyType].Hyperlinks)
                    {
                        // removeLink is reset for each hyperlink. It ends false once the link has
                        // been queued as a permanent or signal link, which keeps the Canada check
                        // below from queuing the same link twice.
                        removeLink = true;
                        System.Windows.Forms.Application.DoEvents();

                        ///Remove all ZALSATIA permanent links first,as we are are trying to
                        ///delete the citationks and signals link,it will be helpfull to remove the permanent links
                        if (hl.Target == "ZALSATIAPermLink")
                        {
                            citationLinks.Add(hl);
                            removeLink = false;
                        }else if (isLinkToCitesSignals)
                        {
                            // The active state is re-read for each link in this mode. It only
                            // affects links whose Target throws a COMException, which GetLinkType
                            // then reports as broken or NotTelbeno.
                            bool isActiveDocument = ActiveDocumentCheck(document);
                            if(GetLinkType(hl, isActiveDocument) == TelbenoLinkType.Signal)
                            {
                                signalLinks.Add(hl);
                                removeLink = false;
                            }
                        }

                        // The configured adaptation is read once per hyperlink. Only the Canada
                        // value enables the address-based matching that follows.
                        TelbenoAdaptation enumAdptation = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;

                        // If Canada then verify links starting with the known citation link hosts
                        if (enumAdptation.Equals(TelbenoAdaptation.Canada) && removeLink)
                        {
                            // Address is checked for null or empty first, because links that carry
                            // only a Target may have no address. A match on either fixed prefix
                            // queues the link with the citation links, so it is removed in both
                            // modes.
                            string hlAddress = hl.Address;
                            if (!string.IsNullOrEmpty(hlAddress))
                            {
                                if (hlAddress.StartsWith(@"https://www.citations.example/ca/") || hlAddress.StartsWith(@"http://getlink.caselaw.example/"))
                                {
                                    citationLinks.Add(hl);
                                }
                            }
                        }
                    }
                }
                // With isLinkToCitesSignals, queued links go through RemoveCitationLink and
                // RemoveSignalLink, which clear a boxed border or remove the signal picture and
                // its space. Otherwise the queued links are only unlinked by Delete, which keeps
                // their text; signal links are collected only in the first mode.
                if (isLinkToCitesSignals)
                {
                    foreach (MSWord.Hyperlink hl in citationLinks)
                    {
                        RemoveCitationLink(document, hl);
                    }
                    foreach (MSWord.Hyperlink hl in signalLinks)
                    {
                        RemoveSignalLink(document, hl);
                    }
                } 
                else
                {
                    foreach (MSWord.Hyperlink hl in citationLinks)
                    {
                        hl.Delete();
                    }
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the telbeno hyper links.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// </exception>
        public static void RemoveTelbenoHyperLinks(MSWord._Document document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                var hyperlinks = new List<MSWord.Hyperlink>();

                foreach (MSWord.Range r in document.StoryRanges)
                {
                    var storyType = r.StoryType;

                    // Every hyperlink in the first story of each type is taken, whatever its
                    // Target, including ordinary links. Delete removes each link but leaves its
                    // text in place.
                    foreach (MSWord.Hyperlink hl in document.StoryRanges[storyType].Hyperlinks)
                    {
                        hyperlinks.Add(hl);
                    }
                }

                foreach (MSWord.Hyperlink hl in hyperlinks)
                {
                    hl.Delete();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the telbeno entity links.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">
        /// entitySet
        /// or
        /// document
        /// </exception>
        public static void RemoveTelbenoEntityLinks(MSWord._Document document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                bool isActiveDocument = ActiveDocumentCheck(document);

                var entityHyperlinks = new List<MSWord.Hyperlink>();
                var badLinks = new List<MSWord.Hyperlink>();

                foreach (MSWord.Range r in document.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in document.StoryRanges[storyType].Hyperlinks)
                    {
                        // Citation and signal links are ignored here. Broken links are queued too,
                        // because without reading Target they may be entity links.
                        TelbenoLinkType lt = GetLinkType(hl, isActiveDocument);
                        if (lt == TelbenoLinkType.Entity)
                        {
                            entityHyperlinks.Add(hl);
                        }
                        else if (lt == TelbenoLinkType.BrokenTelbenoLink)
                        {
                            badLinks.Add(hl);
                        }
                    }
                }

                // Broken links are repaired before entity links are unlinked, both from the lists
                // built above.
                foreach (MSWord.Hyperlink bl in badLinks)
                {
                    RemoveBrokenLink(document, bl);
                }

                foreach (MSWord.Hyperlink hl in entityHyperlinks)
                {
                    RemoveEntityLink(document, hl);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Containses the broken link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns><c>true</c> if [contains broken link] [the specified document]; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// </exception>
        public static bool ContainsBrokenLink(MSWord._Document document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                bool isActiveDocument = ActiveDocumentCheck(document);

                foreach (MSWord.Range r in document.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in document.StoryRanges[storyType].Hyperlinks)
                    {
                        // Returns on the first broken link. Whether a link with an unreadable
                        // Target counts depends on the active-window check made above.
                        if (GetLinkType(hl, isActiveDocument) == TelbenoLinkType.BrokenTelbenoLink)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes the bad telbeno links.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// </exception>
        public static void RemoveBrokenTelbenoLinks(MSWord._Document document)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                bool isActiveDocument = ActiveDocumentCheck(document);

                var brokenLinks = new List<MSWord.Hyperlink>();
                foreach (MSWord.Range r in document.StoryRanges)
                {
                    var storyType = r.StoryType;

                    foreach (MSWord.Hyperlink hl in document.StoryRanges[storyType].Hyperlinks)
                    {
                        // Links classified as broken are collected. This happens for the active
                        // document when Target throws, or whenever GetLinkType itself fails.
                        if (GetLinkType(hl, isActiveDocument) == TelbenoLinkType.BrokenTelbenoLink)
                        {
                            brokenLinks.Add(hl);
                        }
                    }
                }

                foreach (MSWord.Hyperlink bl in brokenLinks)
                {
                    // Each link is repaired by RemoveBrokenLink, which works out from the link's
                    // look whether it was a signal, entity or citation link.
                    RemoveBrokenLink(document, bl);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        
        /// <summary>
        /// Shows the citation link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="cite">The cite.</param>
        /// <param name="citationRange">The citation range.</param>
        /// <param name="showMultipleSignal"></param>
        /// <param name="onlyShowNegativeSignals">if set to <c>true</c>, then show signals that are green flag, red flag,or  yellow flag i.e negative, and not positive, positive neutral or other.</param>
        /// <param name="doNotShowSignals">Do not show signals</param>
        /// <exception cref="System.ArgumentNullException">
        /// cite
        /// or
        /// document
        /// </exception>
        public static void ShowCitationLink(MSWord._Document document, ICitation cite, MSWord.Range citationRange, bool showMultipleSignal, bool onlyShowNegativeSignals, bool doNotShowSignals, bool includeHyperlinkinDoc)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                // In the Hyperlinks.Add call below, "#" is passed as the Address and the memento
                // from ConvertToCitationLink as the Target, the sixth argument, where GetLinkType
                // later reads it.
                object anchor = "#";

                try
                {
                    if (citationRange == null)
                    {
                        // A null range returns quietly, without logging, as do the range and field
                        // checks that follow.
                        return;
                    }

                    if (!IsValidRangeForHyperlinkCreation(citationRange))
                    {
                        return;
                    }

                    object item = ConvertToCitationLink(cite);

                    object missingType = System.Reflection.Missing.Value;

                    /*
                       Evaluates all the fields in a paragraph to check if the citationrange is in RANGE of a field, and if in range of a field or INCLUDED in field,
                       we will not create a hyperlink. 
                     */
                     
                    if (citationRange.Paragraphs.Count > 0)
                    {
                        // Only fields in the range's first paragraph are checked. If citationRange
                        // lies inside the code of an index-entry field, InRange is true and no
                        // link is made.
                        foreach (MSWord.Field field in citationRange.Paragraphs[1].Range.Fields)
                        {
                            if (field.Type == MSWord.WdFieldType.wdFieldIndexEntry && citationRange.InRange(field.Code))
                            {
                                return;
                            }
                        }
                    }
                   


                    TextInfo textInfo = CultureInfo.CurrentCulture.TextInfo;
                    string caseName = string.Empty;
                    // The casing rules below change the citation object itself, so callers that
                    // read cite afterwards see the uppercased values.
                    caseName = cite.CaseName;

                    // For Korea and Colombia, Convert all lower case data to upper case data
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Korea) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Colombia))
                    {

                        if (caseName != null && caseName.Contains("—"))
                        {
                            string[] caseNameParts = cite.CaseName.Split('—');
                            // Only the text before the first em dash is uppercased, and the part
                            // after it is kept as is. For example, a case name of "ab—cd" becomes
                            // "AB—cd". The full text is split the same way, while Display and Name
                            // are uppercased in full.
                            cite.CaseName = textInfo.ToUpper(caseNameParts[0].ToLower()) + "—" + caseNameParts[1];

                            string[] fullTextCaseNameParts = cite.GetCitedDocsFullText.Split('—');
                            cite.GetCitedDocsFullText = textInfo.ToUpper(fullTextCaseNameParts[0].ToLower()) + "—" + fullTextCaseNameParts[1];

                            cite.Display = textInfo.ToUpper(cite.Display);
                            cite.Name = textInfo.ToUpper(cite.Name);
                        }
                        else if (caseName == null)
                        {
                            // With no case name, Display and the full text are uppercased in full.
                            // A case name that has no em dash leaves cite unchanged.
                            cite.Display = textInfo.ToUpper(cite.Display);
                            cite.GetCitedDocsFullText = textInfo.ToUpper(cite.GetCitedDocsFullText);
                        }
                    }

                    MSWord.Hyperlink hyperlink = null;
                    // When includeHyperlinkinDoc is false, no link is added. The citation is still
                    // counted, and signals are still placed after the range end.
                    if (includeHyperlinkinDoc)
                    {
                        hyperlink = document.Content.Hyperlinks.Add(citationRange, ref anchor, ref missingType, ref missingType, ref missingType, ref item);
                    }
                    PerformanceTimer.NoOfCitations++;
                    if (!doNotShowSignals)
                    {
                        /* Move a character after the hyperlink, so that fresh underline is not persisted  */
                        if (includeHyperlinkinDoc)
                        {
                            // The caller's citationRange is moved to an empty range just after the
                            // new link, so the signal insertion starts outside the link and does
                            // not take on its formatting.
                            citationRange.SetRange(hyperlink.Range.End, hyperlink.Range.End);
                        }
                        else
                        {
                            citationRange.SetRange(citationRange.End, citationRange.End);
                        }

                        if (showMultipleSignal)
                        {
                            // showMultipleSignal chooses between one picture per entry of
                            // cite.MultiSignalList and the single picture for cite.Signal.
                            ShowMultiSignalLink(document, cite, citationRange, onlyShowNegativeSignals);
                        }
                       else
                        {
                            ShowSignalLink(document, cite, citationRange, onlyShowNegativeSignals);
                        }
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // COMException and TelbenoBusinessException are logged here. Any other
                    // exception reaches the outer catch, so no exception leaves this method.
                    AddInTrace.WriteException(ex);
                }
                catch (TelbenoBusinessException exLexBE)
                {
                    AddInTrace.WriteException(exLexBE);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds a permanent link whose Address is cite.Link and whose Target is "ZALSATIAPermLink",
        /// then, for TextSignal, adds signal pictures after it. It applies the same range and field
        /// checks as ShowCitationLink, but makes no casing changes and updates no counters.
        /// </summary>
        public static void ShowHyperLink(MSWord._Document document, ICitation cite, MSWord.Range citationRange, PermanentHyperlink linkType)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                // Permanent links put the citation URL in the address and "ZALSATIAPermLink" in the
                // sub-address. That sub-address value is what ContainsAnyZALSATIAPermLink and
                // RemoveTelbenoCitationAndSignalHyperLinks match on.
                object url = cite.Link;

                try
                {
                    object missingType = System.Reflection.Missing.Value;
                    object anchor = "ZALSATIAPermLink";

                    if (citationRange == null)
                    {
                        return;
                    }

                    if (!IsValidRangeForHyperlinkCreation(citationRange))
                    {
                        return;
                    }

                    if (citationRange.Paragraphs.Count > 0)
                    {
                        foreach (MSWord.Field field in citationRange.Paragraphs[1].Range.Fields)
                        {
                            if (field.Type == MSWord.WdFieldType.wdFieldIndexEntry && citationRange.InRange(field.Code))
                            {
                                return;
                            }
                        }
                    }
                   
                    // The url goes in as the Address and "ZALSATIAPermLink" as the Target, the
                    // sixth argument. That Target is what ContainsAnyZALSATIAPermLink and
                    // RemoveTelbenoCitationAndSignalHyperLinks compare against.
                    MSWord.Hyperlink h = document.Content.Hyperlinks.Add(citationRange, ref url, ref missingType, ref missingType, ref missingType, ref anchor);
                    citationRange.SetRange(h.Range.End, h.Range.End);
                    if (linkType.Equals(PermanentHyperlink.TextSignal))
                    {
                        // InsertAfter extends citationRange over the new space, so the signal
                        // methods collapse to its end and place their pictures after that space.
                        citationRange.InsertAfter(" ");
                        if(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Kazakhstan))
                        {
                            ShowMultiHyperLinkSignal(document, cite, citationRange);
                        }
                        else
                        {
                            ShowHyperLinkSignal(document, cite, citationRange);
                        }
                    }
                    }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    AddInTrace.WriteException(ex);
                }
                catch (TelbenoBusinessException exLexBE)
                {
                    AddInTrace.WriteException(exLexBE);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the multi hyper link signal.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="cite">The cite.</param>
        /// <param name="precedingRange">The preceding range.</param>

        private static void ShowMultiHyperLinkSignal(MSWord._Document document, ICitation cite, MSWord.Range precedingRange)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                if (precedingRange == null)
                {
                    throw new ArgumentNullException("precedingRange");
                }

                object missingType = System.Reflection.Missing.Value;
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;

                // Every entry with an image location gets a picture. There is no positive-signal
                // filter and no counter. Each picture links to the entry's own link URL, and all
                // of them share the index-less memento as Target.
                foreach (BRALATRA.ZALSATIA.Shared.Contracts.Data.SignalListData signalData in cite.MultiSignalList)
                {
                    int signalInt = signalData.ShepardsSignal;
                    string relativeSignalUri = SignalList.GetImageLocation(signalInt);
                    if (relativeSignalUri != "")
                    {
                        object url = signalData.ShepardsSignalLink;

                        string spaceSignal = " ";
                        // The range is collapsed to its end. imageRange refers to the same range
                        // object, so the InsertAfter below makes it span just the new space, and
                        // AddPicture receives that range.
                        precedingRange.SetRange(precedingRange.End, precedingRange.End);
                        MSWord.Range imageRange = precedingRange;
                        imageRange.InsertAfter(spaceSignal);
                        object imageLink = imageRange;
                        string absoluteSignalUri = telbenoFolderPath + relativeSignalUri;

                        try
                        {
                            imageRange.InlineShapes.AddPicture(absoluteSignalUri, ref missingType, ref missingType, ref imageLink);

                            object textToDisplay = SignalList.GetTitle(signalInt);
                            object anchorToSignalLink = ConvertToSignalLink(cite);
                            document.Content.Hyperlinks.Add(imageRange, ref url, ref missingType, ref textToDisplay, ref missingType, ref anchorToSignalLink).Range.Underline = MSWord.WdUnderline.wdUnderlineNone;
                        }
                        catch (AccessViolationException ex)
                        {
                            AddInTrace.WriteException(ex);
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is rethrown as TelbenoBusinessException, which
                            // this method's outer catch logs. The loop therefore stops at the
                            // first failing signal, and later signals are not shown.
                            AddInTrace.WriteException(ex);
                            throw new TelbenoBusinessException(ex.Message, ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the multi signal link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="cite">The cite.</param>
        /// <param name="precedingRange">The preceding range.</param>
        /// <param name="onlyShowNegativeSignals">if set to <c>true</c> [only show negative signals].></param>
        private static void ShowMultiSignalLink(MSWord._Document document, ICitation cite, MSWord.Range precedingRange, bool onlyShowNegativeSignals)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                if (precedingRange == null)
                {
                    throw new ArgumentNullException("precedingRange");
                }

                object missingType = System.Reflection.Missing.Value;
                object anchor = "#";
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
                // Holds each entry's position in cite.MultiSignalList, which goes into the memento
                // of that entry's link.
                int signalIndex = 0;

                /// This flag is used to insert single space after citation hyperlink and before signal images for ShowAll Signal scenario.
                bool isSpaceInserted = true;

                foreach (BRALATRA.ZALSATIA.Shared.Contracts.Data.SignalListData signalData in cite.MultiSignalList)
                {
                    /* LWTM Telbeno Canada does not show any signal type i.e. visible, hidden, suppressed, if it is a neutral signal. */
                    /* Similarly for all subsequent adaptations we show only negative signals, 
                     * and do not show positive ones. */
                    int signalInt = signalData.ShepardsSignal;
                    // The index is found with IndexOf on the list rather than by counting. Entries
                    // skipped by the filters below still keep their own positions.
                    signalIndex = cite.MultiSignalList.IndexOf(signalData);
                    string relativeSignalUri = SignalList.GetImageLocation(signalInt);
                    if (relativeSignalUri != "")
                    {
                        // With onlyShowNegativeSignals, positive signals are skipped. For example,
                        // a list of a positive and a negative signal shows only the second, whose
                        // memento still records index 1.
                        if (!onlyShowNegativeSignals || !SignalList.IsSignalPositive(signalInt))
                        {
                            // isSpaceInserted starts true, so exactly one space goes after the
                            // citation, before the first shown picture. If no signal is shown, no
                            // space is added.
                            if(isSpaceInserted)
                            {
                                precedingRange.InsertAfter(" ");
                                isSpaceInserted = false;
                            }
                            string spaceSignal = " ";
                            precedingRange.SetRange(precedingRange.End, precedingRange.End);
                            MSWord.Range imageRange = precedingRange;
                            imageRange.InsertAfter(spaceSignal);
                            object imageLink = imageRange;
                            string absoluteSignalUri = telbenoFolderPath + relativeSignalUri;

                            try
                            {
                                imageRange.InlineShapes.AddPicture(absoluteSignalUri, ref missingType, ref missingType, ref imageLink);

                                object textToDisplay = SignalList.GetTitle(signalInt);
                                object anchorToSignalLink = ConvertToSignalLink(cite, signalData, signalIndex);
                                // Address is "#", the ScreenTip is the signal title, and the
                                // Target is the memento with its index. The underline that Word
                                // adds to links is removed from the picture.
                                document.Content.Hyperlinks.Add(imageRange, ref anchor, ref missingType, ref textToDisplay, ref missingType, ref anchorToSignalLink).Range.Underline = MSWord.WdUnderline.wdUnderlineNone;
                                PerformanceTimer.NoOfSignals++;
                            }
                            catch (AccessViolationException ex)
                            {
                                AddInTrace.WriteException(ex);
                            }
                            catch (Exception ex)
                            {
                                // Other failures become TelbenoBusinessException, which the outer
                                // catch logs. The remaining signals of the list are then not
                                // shown.
                                AddInTrace.WriteException(ex);
                                throw new TelbenoBusinessException(ex.Message, ex);
                            }
                        }
                    }
                }
            }catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the signal link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="cite">The cite.</param>
        /// <param name="precedingRange">The preceding range.</param>
        /// <param name="onlyShowNegativeSignals">if set to <c>true</c> [only show negative signals].></param>
        private static void ShowSignalLink(MSWord._Document document, ICitation cite, MSWord.Range precedingRange, bool onlyShowNegativeSignals)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                if (precedingRange == null)
                {
                    throw new ArgumentNullException("precedingRange");
                }

                object missingType = System.Reflection.Missing.Value;
                object anchor = "#";
                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;

                /* LWTM Telbeno Canada does not show any signal type i.e. visible, hidden, suppressed, if it is a neutral signal. */
                /* Similarly for all subsequent adaptations we show only negative signals, 
                 * and do not show positive ones. */
                int signalInt = cite.Signal;
                // A positive signal is skipped before anything is inserted, so no space is added
                // either.
                if(onlyShowNegativeSignals && SignalList.IsSignalPositive(signalInt))
                { 
                    return;
                }

                string relativeSignalUri = SignalList.GetImageLocation(signalInt);

                // An empty image location leaves the text unchanged, with no space and no link.
                if (relativeSignalUri != "")
                {
                    // One space goes after the citation. The range, extended over it, is then
                    // collapsed, and the next space is where the picture is placed, giving
                    // citation, space, picture.
                    precedingRange.InsertAfter(" ");
                    string spaceSignal = " ";
                    precedingRange.SetRange(precedingRange.End, precedingRange.End);
                    MSWord.Range imageRange = precedingRange;
                    imageRange.InsertAfter(spaceSignal);
                    object imageLink = imageRange;
                    string absoluteSignalUri = telbenoFolderPath + relativeSignalUri;

                    try
                    {
                        imageRange.InlineShapes.AddPicture(absoluteSignalUri, ref missingType, ref missingType, ref imageLink);

                        object textToDisplay = SignalList.GetTitle(signalInt);
                        object anchorToSignalLink = ConvertToSignalLink(cite);
                        // Address "#", the signal title as ScreenTip, and the index-less memento
                        // as Target, so GetLinkType classifies the picture as a Signal link.
                        document.Content.Hyperlinks.Add(imageRange, ref anchor, ref missingType, ref textToDisplay, ref missingType, ref anchorToSignalLink).Range.Underline = MSWord.WdUnderline.wdUnderlineNone;
                        PerformanceTimer.NoOfSignals++;
                    }
                    catch (AccessViolationException ex)
                    {
                        AddInTrace.WriteException(ex);
                    }
                    catch (Exception ex)
                    {
                        // Failures other than AccessViolationException become
                        // TelbenoBusinessException, which this method's own outer catch logs, so
                        // nothing reaches the caller.
                        AddInTrace.WriteException(ex);
                        throw new TelbenoBusinessException(ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the signal link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="cite">The cite.</param>
        /// <param name="precedingRange">The preceding range.</param>
        private static void ShowHyperLinkSignal(MSWord._Document document, ICitation cite, MSWord.Range precedingRange)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (cite == null)
                {
                    throw new ArgumentNullException("cite");
                }

                if (precedingRange == null)
                {
                    throw new ArgumentNullException("precedingRange");
                }

                object missingType = System.Reflection.Missing.Value;

                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;

                // Uses the single signal on cite and applies no positive or negative filter.
                // Unlike ShowSignalLink, no leading space is inserted here, because ShowHyperLink
                // has already added one.
                int signalInt = cite.Signal;
                string relativeSignalUri = SignalList.GetImageLocation(signalInt);

                if (relativeSignalUri != "")
                {

                    // The Address is the citation's signal link URL rather than "#", so this
                    // picture opens a real address while its Target still holds the memento.
                    object url = cite.Shepardlink;

                    string spaceSignal = " ";

                    precedingRange.SetRange(precedingRange.End, precedingRange.End);
                    MSWord.Range imageRange = precedingRange;
                    imageRange.InsertAfter(spaceSignal);
                    object imageLink = imageRange;
                    string absoluteSignalUri = telbenoFolderPath + relativeSignalUri;

                    try
                    {
                        imageRange.InlineShapes.AddPicture(absoluteSignalUri, ref missingType, ref missingType, ref imageLink);
                        object textToDisplay = SignalList.GetTitle(signalInt);
                        object anchorToSignalLink = ConvertToSignalLink(cite);
                        document.Content.Hyperlinks.Add(imageRange, ref url, ref missingType, ref textToDisplay, ref missingType, ref anchorToSignalLink).Range.Underline = MSWord.WdUnderline.wdUnderlineNone;
                    }
                    catch (AccessViolationException ex)
                    {
                        AddInTrace.WriteException(ex);
                    }
                    catch (Exception ex)
                    {
                        AddInTrace.WriteException(ex);
                        throw new TelbenoBusinessException(ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the entity link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="entityRange">The entity range.</param>
        /// <exception cref="System.ArgumentNullException">document</exception>
        public static void ShowEntityLink(MSWord._Document document, Entity entity, MSWord.Range entityRange)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                object missingType = System.Reflection.Missing.Value;
                object anchor = "#";

                try
                {
                    if (entityRange == null)
                    {
                        return;
                    }

                    if (!IsValidRangeForHyperlinkCreation(entityRange))
                    {
                        return;
                    }

                    // A null entity yields an empty memento, so the link is made with an empty
                    // Target and is later classified as NotTelbeno.
                    object item = ConvertToEntityLink(entity);

                    /*
                         Evaluates all the fields in a paragraph to check if the citationrange is in RANGE of a field, and if in range of a field or INCLUDED in field,
                         we will not create a hyperlink. 
                        */

                    if (entityRange.Paragraphs.Count > 0)
                    {
                        foreach (MSWord.Field field in entityRange.Paragraphs[1].Range.Fields)
                        {
                            if (field.Type == MSWord.WdFieldType.wdFieldIndexEntry && entityRange.InRange(field.Code))
                            {
                                return;
                            }
                        }
                    }
                    

                    // Address "#" and the memento as Target. The counter only increases when Add
                    // succeeds; a COMException is swallowed below without logging.
                    document.Content.Hyperlinks.Add(entityRange, ref anchor, ref missingType, ref missingType, ref missingType, ref item);
                    
                    PerformanceTimer.NoOfEntities++;
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes a signal link: the signal picture was inserted after a space, so the link, its
        /// picture and that space all go.
        /// </summary>
        public static void RemoveSignalLink(MSWord._Document document, MSWord.Hyperlink hl)
        {
            try
            {
                // The link's range is copied before deletion. For example, with a space at 10 and
                // the picture at 11 to 12, r becomes 10 to 12. The Start check keeps the lookback
                // from reaching before the story start.
                MSWord.Range r = document.CreateRange(hl.Range.StoryType, hl.Range.Start, hl.Range.End);
                if (r.Start > 0 && document.CreateRange(r.StoryType, r.Start - 1, r.Start).Text == " ")
                {
                    r.Start = r.Start - 1;
                }
                // Delete removes only the hyperlink. Deleting r afterwards then removes the
                // picture and the leading space.
                hl.Delete();
                r.Delete();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the citation link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="hl">The hl.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// or
        /// hl
        /// </exception>
        public static void RemoveCitationLink(MSWord._Document document, MSWord.Hyperlink hl)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                object direction = MSWord.WdCollapseDirection.wdCollapseEnd;
                MSWord.Range r = document.CreateRange(hl.Range.StoryType, hl.Range.Start, hl.Range.End);
                MSWord.Range rn = document.CreateRange(r.StoryType, r.End, r.End + 1);

                // A single outside border marks the citation as boxed. Its shading and border are
                // reset before the link is removed, and the citation text itself stays.
                if (hl.Range.Borders.OutsideLineStyle == MSWord.WdLineStyle.wdLineStyleSingle)
                {
                    hl.Range.Font.Shading.BackgroundPatternColor = MSWord.WdColor.wdColorAutomatic;
                    hl.Range.Borders.OutsideLineStyle = MSWord.WdLineStyle.wdLineStyleNone;
                }

                hl.Delete();
                r.Collapse(ref direction);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the entity link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="hl">The hl.</param>
        /// <exception cref="System.ArgumentNullException">
        /// document
        /// or
        /// hl
        /// </exception>
        public static void RemoveEntityLink(MSWord._Document document, MSWord.Hyperlink hl)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                object direction = MSWord.WdCollapseDirection.wdCollapseEnd;
                MSWord.Range r = document.CreateRange(hl.Range.StoryType, hl.Range.Start, hl.Range.End);

                // Delete removes the link and keeps the entity text. Highlighting on that text is
                // not changed here, unlike in RemoveBrokenLink.
                hl.Delete();

                r.Collapse(ref direction);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the bad link.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="hl">The hl.</param>
        /// <exception cref="System.ArgumentNullException">hl</exception>
        public static void RemoveBrokenLink(MSWord._Document document, MSWord.Hyperlink hl)
        {
            try
            {
                if (document == null)
                {
                    throw new ArgumentNullException("document");
                }

                if (hl == null)
                {
                    throw new ArgumentNullException("hl");
                }

                MSWord.Range r = document.CreateRange(hl.Range.StoryType, hl.Range.Start, hl.Range.End);

                // The Target cannot be trusted here, so the link kind is worked out from the
                // range's content and formatting.
                string linkText = r.Text;

                // Get link type, very importnat to delete things correctly
                TelbenoLinkType linkType = TelbenoLinkType.BrokenTelbenoLink;
                // An inline picture means a signal, and a highlight other than automatic means an
                // entity. Anything else is treated as a citation, which needs no work beyond the
                // unlink below.
                if (r.InlineShapes.Count > 0)
                {
                    linkType = TelbenoLinkType.Signal;
                }
                else if (r.HighlightColorIndex != MSWord.WdColorIndex.wdAuto)
                {
                    linkType = TelbenoLinkType.Entity;
                }
                else
                {
                    linkType = TelbenoLinkType.CitationOrSignal;
                }

                MSWord.Range extraRange = null;
                if (linkType == TelbenoLinkType.Entity)
                {
                    // The entity highlight is cleared before unlinking. Adjacent spaces are added
                    // to linkText, but only the signal branch writes linkText back.
                    r.HighlightColorIndex = MSWord.WdColorIndex.wdAuto;
                    
                    /* Check for space in front of start or end of highlighted range, add to link text for replacement if found*/
                    if (document.CreateRange(r.StoryType, r.End, r.End + 1).Text.Equals(" "))
                    {
                        linkText += " ";
                    }

                    if (r.Start > 0 && document.CreateRange(r.StoryType, r.Start - 1, r.Start).Text.Equals(" "))
                    {
                        linkText = linkText.Insert(0, " ");
                    }

                }
                else if (linkType == TelbenoLinkType.Signal)
                {
                    // A trailing "/" is dropped from the signal range's text before that text is
                    // written back over the range.
                    if (linkText.EndsWith("/", StringComparison.CurrentCultureIgnoreCase))
                    {
                        linkText = linkText.Remove(linkText.Length - 1);
                    }

                    /* Get the extra space character either before or after the signal image */
                    MSWord.Range beforeSpaceRange = document.CreateRange(r.StoryType, r.Start - 1, r.Start);
                    MSWord.Range afterSpaceRange = document.CreateRange(r.StoryType, r.End, r.End + 1);
                    // extraRange takes the signal range plus any adjacent spaces. For example,
                    // with spaces at 9 and 11 around a picture at 10, it spans 9 to 12; with
                    // neither space, it is just the signal range.
                    if (beforeSpaceRange.Text == " " && afterSpaceRange.Text == " ")
                    {
                        extraRange = document.CreateRange(r.StoryType, r.Start - 1, r.End + 1);
                    }
                    else if (beforeSpaceRange.Text == " ")
                    {
                        extraRange = document.CreateRange(r.StoryType, r.Start - 1, r.End);
                    }
                    else if (afterSpaceRange.Text == " ")
                    {
                        extraRange = document.CreateRange(r.StoryType, r.Start, r.End + 1);
                    }
                    else
                    {
                        extraRange = document.CreateRange(r.StoryType, r.Start, r.End);
                    }
                }

                // Only fields of type hyperlink are unlinked, so other fields inside the link
                // range keep their field codes. A copy is walked, as unlinking takes the field out.
                foreach (MSWord.Field field in hl.Range.Fields.Cast<MSWord.Field>().ToList())
                {
                    if (field.Type == MSWord.WdFieldType.wdFieldHyperlink)
                    {
                        field.Unlink();
                    }
                }

                // For a signal, the range text is replaced and then extraRange is deleted, which
                // removes the picture position together with its surrounding spaces.
                if (linkType == TelbenoLinkType.Signal)
                {
                    r.Text = linkText;
                    if (extraRange != null)
                    {
                        extraRange.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Determines whether [is range valid for hyperlink] [the specified hl].
        /// </summary>
        /// <param name="hl">The hl.</param>
        /// <returns><c>true</c> if [is range valid for hyperlink] [the specified hl]; otherwise, <c>false</c>.</returns>
        public static bool IsRangeValidForHyperlink(MSWord.Hyperlink hl)
        {
            try
            {
                try
                {
                    // True only when hl is non-null and its Range can be read. A COMException
                    // while Range is read, as happens for a link that no longer exists, gives
                    // false.
                    if (hl != null)
                    {
                        if (hl.Range != null)
                        {
                            return true;
                        }
                    }
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is valid range for hyperlink creation] [the specified range].
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns><c>true</c> if [is valid range for hyperlink creation] [the specified range]; otherwise, <c>false</c>.</returns>
        private static bool IsValidRangeForHyperlinkCreation(MSWord.Range range)
        {
            try
            {
                /* CIT-MIG-T3.004: Unable to insert citations into Table of Contents */
                if (range == null || string.IsNullOrWhiteSpace(range.Text))
                {
                    // A null, empty or whitespace-only range is rejected, so links are only made
                    // over visible text.
                    return false;
                }

                /* To fix Infinite loop issue, we restrict Hyperlink Insertion in texts that contain line feed characters.
                 * For a special case where document Match and Format tags Citation already", there were some undefined texts that led to limitless iteration of the loop for creating hyperlinks.
                 * To avoid this, since in most cases, these undefined text do not contain the line feed characters, a check has added to the text of range, not to try hyperlink creation of texts that contains line feed characters.In real scenarios, line feed characters do not exist in the citations. 
                 * */

                if (range.Text.Contains("\r" + (char)7))
                {
                    // A range containing a carriage return followed by character 7 is rejected. A
                    // failure while Text is read is logged and also gives false.
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the citation for telbeno link.
        /// </summary>
        /// <param name="linkInfo">The link information.</param>
        /// <param name="citationSet">The citation set.</param>
        /// <param name="accessAlternateCitationSets">The access alternate citation sets.</param>
        /// <returns>ICitation.</returns>
        private static ICitation GetCitationForTelbenoLink(
            TelbenoLinkInfo linkInfo,
            Collection<ICitation> citationSet,
            CitationSetProvider accessAlternateCitationSets)
        {
            try
            {
                // The memento Id is parsed as the citation Start. A non-numeric Id throws, and the
                // catch below returns null.
                int startInt = int.Parse(linkInfo.Id, CultureInfo.CurrentCulture);

                var cite = GetCitationFromList(citationSet, startInt);

                // The provider delegate is called only when the given set has no match, and only
                // if one was supplied.
                if (cite == null && accessAlternateCitationSets != null)
                {
                    cite = GetCitationFromList(accessAlternateCitationSets(), startInt);
                }

                if (cite == null)
                {
                    // If no set holds the citation, a minimal citation is rebuilt from the
                    // memento, so a link whose citation is gone still resolves to something
                    // displayable.
                    cite = GetBarebonesCitationFromLinkInfo(linkInfo);
                }

                return cite;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the entity for telbeno link.
        /// </summary>
        /// <param name="linkInfo">The link information.</param>
        /// <param name="entitySet">The entity set.</param>
        /// <param name="accessAlternateEntitySets">The access alternate entity sets.</param>
        /// <returns>Entity.</returns>
        private static Entity GetEntityForTelbenoLink(
            TelbenoLinkInfo linkInfo,
            Collection<Entity> entitySet,
            EntitySetProvider accessAlternateEntitySets)
        {
            try
            {
                // Entity Ids stay strings, so no parsing can fail here, unlike the citation
                // lookup.
                string idStr = linkInfo.Id;

                var entity = GetEntityFromList(entitySet, idStr);

                if (entity == null && accessAlternateEntitySets != null)
                {
                    entity = GetEntityFromList(accessAlternateEntitySets(), idStr);
                }

                if (entity == null)
                {
                    // Falls back to an Entity rebuilt from the memento's Id, DISPLAY and
                    // ENTITYTYPE.
                    entity = GetBarebonesEntityFromLinkInfo(linkInfo);
                }

                return entity;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the barebones citation from link information.
        /// </summary>
        /// <param name="linkInfo">The link information.</param>
        /// <returns>ICitation.</returns>
        private static ICitation GetBarebonesCitationFromLinkInfo(TelbenoLinkInfo linkInfo)
        {
            try
            {
                ICitation cite = new CitationBE();
                // A CitationOrSignal memento's URL is the cite URL. Any other type, in practice
                // Signal, carries the report URL, so it is stored in the report URL property
                // instead.
                if (linkInfo.LinkType == TelbenoLinkType.CitationOrSignal)
                {
                    cite.CiteUrl = linkInfo.Url;
                }
                else
                {
                    cite.ShepardReportUrl = linkInfo.Url;
                }

                // DISPLAY is always written by the Convert methods, so the rebuilt citation at
                // least shows its original text.
                cite.Display = linkInfo.CustomProperties["DISPLAY"];
                return cite;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the barebones entity from link information.
        /// </summary>
        /// <param name="linkInfo">The link information.</param>
        /// <returns>Entity.</returns>
        private static Entity GetBarebonesEntityFromLinkInfo(TelbenoLinkInfo linkInfo)
        {
            try
            {
                // Id, DISPLAY and ENTITYTYPE are the three values ConvertToEntityLink wrote into
                // the memento.
                return new Entity
                {
                    Id = linkInfo.Id,
                    Display = linkInfo.CustomProperties["DISPLAY"],
                    EntityType = linkInfo.CustomProperties["ENTITYTYPE"]
                };
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the citation from list.
        /// </summary>
        /// <param name="citationSet">The citation set.</param>
        /// <param name="startValue">The start value.</param>
        /// <returns>ICitation.</returns>
        private static ICitation GetCitationFromList(Collection<ICitation> citationSet, int startValue)
        {
            try
            {
                if (citationSet != null)
                {
                    // Returns the first citation whose Start equals startValue. A null set gives
                    // null, and so does an empty one.
                    foreach (ICitation c in citationSet)
                    {
                        if (c.Start == startValue)
                        {
                            return c;
                        }
                    }
                }

                return null;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the citation from list.
        /// </summary>
        /// <param name="citationList">The citation list.</param>
        /// <param name="startValue">The start value.</param>
        /// <returns>ICitation.</returns>
        private static ICitation getCitationFromList(List<ICitation> citationList, int startValue)
        {
            try
            {
                if (citationList != null)
                {
                    // Same first-match search as GetCitationFromList, over a List instead of a
                    // Collection.
                    foreach (ICitation c in citationList)
                    {
                        if (c.Start == startValue)
                        {
                            return c;
                        }
                    }
                }

                return null;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the entity from list.
        /// </summary>
        /// <param name="entityList">The entity list.</param>
        /// <param name="entityId">The entity identifier.</param>
        /// <returns>Entity.</returns>
        private static Entity GetEntityFromList(Collection<Entity> entityList, string entityId)
        {
            try
            {
                if (entityList != null)
                {
                    foreach (Entity e in entityList)
                    {
                        // Ids are compared with Equals, which is case-sensitive. An entity with a
                        // null Id throws, and the catch below returns null for the whole search.
                        if (e.Id.Equals(entityId))
                        {
                            return e;
                        }
                    }
                }

                return null;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
