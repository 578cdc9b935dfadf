/*
 * Reads, deletes, adds and updates a Word document's custom document properties through static
 * methods that never throw. Each method casts the document's CustomDocumentProperties to the
 * Office DocumentProperties interface. It does nothing, or returns null, when the document is
 * null. Any exception is written to the add-in trace instead of being passed on, so callers cannot
 * tell a failed call from one that had nothing to do.
 */
using Telbeno.Zalsatia.Logger;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System;

namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    public class ManageDocumentProperties
    {
        /// <summary>
        /// Reads the given custom document property from the active document.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        /// <returns></returns>
        public static string ReadDocumentProperty(Document activeDocument, string propertyName)
        {
            // Returns the property's value as text, or null when the document is null, it has no
            // custom properties, the name is not found, or reading fails.
            try
            {
                DocumentProperties customDocumentProperties = null;
                if (activeDocument != null)
                    customDocumentProperties = (DocumentProperties)activeDocument.CustomDocumentProperties;
                // The Count check skips the name lookup entirely on a document with no custom
                // properties.
                if (customDocumentProperties != null && customDocumentProperties.Count > 0)
                {
                    if (customDocumentProperties[propertyName] != null)
                        return customDocumentProperties[propertyName].Value.ToString();
                }
                return null;
            }
            catch (System.ArgumentException)
            {
                // An ArgumentException gives null without a trace entry, unlike other exceptions
                // below, which are logged and also give null.
                return null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the given custom document property.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        public static void DeleteDocumentProperty(Document activeDocument, string propertyName)
        {
            try
            {
                DocumentProperties customDocumentProperties = null;
                if (activeDocument != null)
                    customDocumentProperties = (DocumentProperties)activeDocument.CustomDocumentProperties;
                // Delete is called only after the name lookup returns a property.
                if (customDocumentProperties != null && customDocumentProperties[propertyName] != null)
                    customDocumentProperties[propertyName].Delete();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds the given custom document property.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        /// <param name="propType">Custom Propert type</param>
        /// <param name="propValue">Custom Propert value</param>
        public static void AddDocumentProperty(Document activeDocument, string propertyName, MsoDocProperties propType, object propValue)
        {
            try
            {
                DocumentProperties customDocumentProperties = null;
                if (activeDocument != null)
                    customDocumentProperties = (DocumentProperties)activeDocument.CustomDocumentProperties;

                // The property is added unlinked from document content, so propValue is stored as
                // given; Type.Missing leaves the link source unset.
                if (customDocumentProperties != null)
                    customDocumentProperties.Add(propertyName, false, propType, propValue, Type.Missing);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Updates the value of the given custom document property.
        /// </summary>
        /// <param name="activeDocument">Microsoft.Office.Interop.Word.Document</param>
        /// <param name="propertyName">Custom Propert name</param>
        /// <param name="propValue">Custom Propert value</param>
        public static void UpdateDocumentProperty(Document activeDocument, string propertyName, object propValue)
        {
            try
            {
                DocumentProperties customDocumentProperties = null;
                if (activeDocument != null)
                    customDocumentProperties = (DocumentProperties)activeDocument.CustomDocumentProperties;

                // Only an existing property is changed; a missing property is not created here, so
                // new names go through AddDocumentProperty.
                if (customDocumentProperties != null && customDocumentProperties[propertyName] != null)
                    customDocumentProperties[propertyName].Value = propValue;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
