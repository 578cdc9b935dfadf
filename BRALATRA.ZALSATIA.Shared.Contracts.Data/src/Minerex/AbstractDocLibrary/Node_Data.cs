/*
 * Wraps a Node_Data XML element with three text children, foundBy, pattern and tabName, built from
 * a cite or parsed from XML text; the accessors read and write those children in place, and
 * ToString returns the element as XML.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Minerex.AbstractDocLibrary
{
    public class Node_Data
    {
        #region Properties

        private readonly XElement nodeDataElement;

        /// <summary>
        /// For creating a Node_Data object.
        /// </summary>
        /// <param name="cite"></param>
        public Node_Data(DocToolsCite cite)
        {
            this.nodeDataElement = new XElement("Node_Data");

            // A null value yields an empty element, which the getters later read as an empty
            // string.
            this.nodeDataElement.Add(new XElement("foundBy", cite.foundBy));
            this.nodeDataElement.Add(new XElement("pattern", cite.pattern));
            // shortText must not be null here, since CleanTabName calls Replace on it.
            this.nodeDataElement.Add(new XElement("tabName", CleanTabName(cite.shortText)));
        }
        private string CleanTabName(string shortText)
        {
            // Control characters 30 and 31 become hyphens and 2 and 11 become spaces; for example
            // "A" + (char)30 + "B" gives "A-B".
            return (shortText.Replace((char)30, '-').Replace((char)31, '-').Replace((char)2, ' ').Replace((char)11, ' '));
        }


        /// <summary>
        /// Creates a Node_Data object from a Node_Data xml string.
        /// </summary>
        public Node_Data(String xmlString)
        {
            // The parsed text may have any shape; an accessor whose child element is absent throws
            // NullReferenceException.
            this.nodeDataElement = XElement.Parse(xmlString);
        }
        #endregion

        #region Accessors

        public string getFoundBy
        {
            get
            {
                return this.nodeDataElement.Element("foundBy").Value;
            }
            set
            {
                this.nodeDataElement.Element("foundBy").Value = value;
            }
        }

        public string getPattern
        {
            get
            {
                return this.nodeDataElement.Element("pattern").Value;
            }
            set
            {
                this.nodeDataElement.Element("pattern").Value = value;
            }
        }

        public string getTabName
        {
            get
            {
                return this.nodeDataElement.Element("tabName").Value;
            }
            set
            {
                this.nodeDataElement.Element("tabName").Value = value;
            }
        }
        #endregion
        /// <summary>
        /// Prints the contents of the node data as an xml element.
        /// </summary>
        public override string ToString()
        {
            return this.nodeDataElement.ToString();
        }
    }
}
