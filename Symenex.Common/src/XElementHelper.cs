using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.Common {
  /// <summary>
  /// Provide some static methods that work on XElements
  /// </summary>
  public static class XElementHelper
  {
    #region 'Extension Methods'

    public delegate bool IsDifferenceAllowedDelegate(XObject elementOrAttribute, XObject elementOrAttribute2);

    /// <summary>
    /// Checks to see if the current element is named the same as 'name'
    /// </summary>
    /// <param name="element">The element being compared</param>
    /// <param name="name">The name it's being compared with</param>
    /// <returns>True if the current element is named whatever 'name' is</returns>
    public static bool IsNamed(this XElement element, XName name)
    {
      if (element == null || name == null) {
        return false;
      }

      return element.Name == name;
    }

    /// <summary>
    /// Checks to see if the current element is named the same as one of the names passed
    /// </summary>
    /// <param name="element">The element being compared</param>
    /// <param name="names">A collection of names that the element might be named</param>
    /// <returns>True if the current element is named whatever any one of the names is</returns>
    public static bool IsNamed(this XElement element, params XName[] names)
    {
      if (element != null && names != null) {
        foreach (var name in names) {
          if (name != null && element.Name == name) {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Checks to see if the current element is named the same as one of the names passed
    /// </summary>
    /// <param name="element">The element being compared</param>
    /// <param name="names">A collection of names that the element might be named</param>
    /// <returns>True if the current element is named whatever any one of the names is</returns>
    public static bool IsNamed(this XElement element, HashSet<XName> names)
    {
      if (element == null || names == null) {
        return false;
      }

      return names.Contains(element.Name);
    }

    /// <summary>
    /// Tests to see if two element objects are named the same or if either is known to substitute for the other
    /// </summary>
    /// <param name="element">The first element and default name if the substitutions dictionary has no substitition for the second element</param>
    /// <param name="element2">The second element</param>
    /// <param name="acceptableNameSubstitutions">The dictionary collection of acceptable name substitutions</param>
    /// <returns></returns>
    public static bool IsSameName(this XElement element, XElement element2, Dictionary<XName, XName> acceptableNameSubstitutions=null)
    {
      var ret = false;

      // Two null elements count as the same name.
      if (element == element2) {
        ret = true;
      }
      else if (element != null && element2 != null) {
        if (element.Name == element2.Name) {
          ret = true;
        }
        else if (acceptableNameSubstitutions != null) {
          // If there's no substitution for the first one then use the name given
          XName xn;
          // Names also match when one maps to the other, or when both map to the same name. For
          // example, with a→x and b→x, elements a and b match, and so do a and x.
          if (acceptableNameSubstitutions.TryGetValue(element.Name, out xn)) {
            if (xn == element2.Name) {
              ret = true;
            }
            else {
              XName xn2;
              if (acceptableNameSubstitutions.TryGetValue(element2.Name, out xn2)) {
                if (element.Name == xn2 || xn == xn2) {
                  ret = true;
                }
              }
            }
          }
          else {
            XName xn2;
            if (acceptableNameSubstitutions.TryGetValue(element2.Name, out xn2)) {
              if (element.Name == xn2) {
                ret = true;
              }
            }
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Search for a child element that has a given name
    /// </summary>
    /// <param name="element">The element whose children to search</param>
    /// <param name="names">A collection of names to find whose children to search</param>
    /// <returns>The first child with such a name</returns>
    public static XElement Descendant(this XElement element, HashSet<XName> names)
    {
      if (element != null && names != null) {
        // See if this element is any of those named
        foreach (var e in element.Descendants()) {
          if (e.IsNamed(names)) {
            return e;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Search for a child element that has a given name
    /// </summary>
    /// <param name="element">The element whose children to search</param>
    /// <param name="name">The name whose children to find whose children to search</param>
    /// <returns>The first child with such a name</returns>
    public static XElement Descendant(this XElement element, XName name)
    {
      if (element != null) {
        // See if this element is any of those named
        foreach (var e in element.Descendants()) {
          if (e.IsNamed(name)) {
            return e;
          }
        }
      }

      return null;
    }

    public static void RenameDescendentNames(this XElement element, XName originalName, XName replacementName)
    {
      if (element != null && originalName != null && replacementName != null) {
        foreach (var e in element.Descendants()) {
          if (e.IsNamed(originalName)) {
            e.Name = replacementName;
          }
        }
      }
    }

    /// <summary>
    /// Copy us into another XML element
    /// </summary>
    public static void AddOrReplaceElementsWithSameName(this XElement source, XElement destination)
    {
      // If they are both valid then...
      if (source != null && source.HasElements && destination != null && source!=destination)
      {
        // Get something to search names with
        var hash = new Dictionary<XName, XElement>();
        
        // For each element, save them for search
        foreach (var item in destination.Elements())
        {
          if (item != null)
          {
            // If the destination has several children with one name, only the last of them is kept
            // for lookup.
            hash[item.Name] = item;
          }
        }

        // For each of my elements find the destination for it and replace or set it.
        foreach (var item in new List<XElement>(source.Elements()))
        {
          // If the element is valid then...
          if (item != null)
          {
            XElement found;

            // If the element already exists (in the destination object) then...
            if (hash.TryGetValue(item.Name, out found))
            {
              // If we aren't the same object that already exists... then...
              if (found != item)
              {
                // Remove the old version and use the new version
                found.AddAfterSelf(item);
                // The item still belongs to source, so AddAfterSelf adds a copy of it; source
                // keeps its own element. The old one is then removed, keeping its position.
                found.Remove();
              }
            }
            else
            {
              // Otherwise add the new element at the end...
              destination.Add(item);
            }
          }
        }
      }
    }

    /// <summary>
    /// Determine if an element has no child elements by checking to see if its null or has no child elements
    /// </summary>
    /// <param name="element">The XElement we're checking for child elements</param>
    /// <returns>True only if the element is null or has no child elements</returns>
    public static bool IsNullOrHasNoElements(this XElement element)
    {
      return element == null || !element.HasElements;
    }

    /// <summary>
    /// Helper that provides a way to get a named child elements value
    /// </summary>
    /// <param name="element">The 'parent' element to find the named child element within</param>
    /// <param name="name">The name of the child element in question</param>
    /// <param name="defaultValue">The default value to use if it's else not found</param>
    /// <returns></returns>
    public static string GetValue(this XElement element, XName name, string defaultValue)
    {
      if (element != null && name != null) {
        var e = element.Element(name);
        if (e != null) {
          return e.Value;
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// Get a named child element as a default, assuming there is such a child and pass the default if not
    /// </summary>
    /// <param name="element">The element to query for named child element</param>
    /// <param name="name">The name of the child element we'd like the value from</param>
    /// <param name="defaultValue">The default value to assign if the value isn't found or can't be parsed.</param>
    /// <returns>Either the valid int as a string, or the default value</returns>
    public static int GetValue(this XElement element, XName name, int defaultValue)
    {
      int value;
      if (element != null && name != null) {
        var e = element.Element(name);
        if (e != null && int.TryParse(e.Value, out value)) {
          return value;
        }
      }
      return defaultValue;
    }

    /// <summary>
    /// Returns a single child element named 'name' if indeed there is one and we have no other child elements
    /// </summary>
    /// <param name="element">The parent element whose children we should check</param>
    /// <param name="name">The name of the single child of this element.</param>
    /// <param name="childrenAllowed">Whether or not it's okay if this single child itself has children there are no other siblings
    /// since the only other option would mean there are more than one child element in this element.</param>
    /// <returns></returns>
    public static XElement GetIfSingleElement(this XElement element, XName name, bool childrenAllowed)
    {
      XElement ret = null;

      if (element != null && element.HasElements) {
        foreach (var e in element.Elements()) {
          // Returns null as soon as a second child element, a differently named one, or (when not
          // allowed) one with children is seen. For example, <a><b/></a> gives b, while
          // <a><b/><c/></a> gives null.
          if (ret != null || e == null || !e.IsNamed(name) || (!childrenAllowed && e.HasElements)) {
            ret = null;
            break;
          }
          ret = e;
        }
      }

      return ret;
    }

    /// <summary>
    /// Gets a list all the elements that exist from a given element.
    /// </summary>
    /// <param name="element">The element whose child elements interest us.</param>
    /// <returns>A list of elements that then given element is the parent for, if any.</returns>
    public static List<XElement> ElementsToList(this XElement element)
    {
      if (element != null && element.HasElements) {
        return new List<XElement>(element.Elements());
      }

      return new List<XElement>();
    }

    public static XElement Parent(this XElement element, XName parentName)
    {
      if (element != null) {
        var parent = element.Parent;
        if (parent != null) {
          // Walks up recursively and returns the nearest ancestor with that name.
          if (parent.IsNamed(parentName)) {
            // Found it!
            return parent;
          }

          // See if it's a grandparent of ours?
          return parent.Parent(parentName);
        }
      }
      return null;
    }

    public static bool HasParents(this XElement element, out XElement topMostMatchingParent, params XName[] parentNames)
    {
      topMostMatchingParent = null;

      if (element == null) {
        return false;
      }

      if (parentNames == null || parentNames.Length == 0) {
        // If there's no set of parent names to check then just make sure we have no parents...
        return element.Parent == null;
      }

      // For each set, see if we're the child of that name. If not not fail out right away!
      foreach (var name in parentNames) {
        // parentNames run from the nearest parent outward. For example, for c in
        // <a><b><c/></b></a>, the names ("b", "a") give true with topMostMatchingParent set to a.
        element = element.Parent;
        if (element == null || !element.IsNamed(name)) {
          return false;
        }
        topMostMatchingParent = element;
      }

      // Successful!
      return true;
    }

    /// <summary>
    /// See if two XElements are family for another.
    /// 
    /// Descend them and both have the same chidren, which then have the same children, etc.
    /// For each node, compare the node text as well as all attributes (even if in a different order).
    /// </summary>
    /// <param name="element"></param>
    /// <param name="element2"></param>
    /// <param name="ignoreTheseAttributes"></param>
    /// <returns>True if each has the same family (order doesn't matter) and decendents</returns>
    public static bool AreSameChildren(this XElement element, XElement element2, IsDifferenceAllowedDelegate isDifferenceAllowed = null, Dictionary<XName, XName> acceptableNameSubstitutions = null, HashSet<XName> ignoreTheseAttributes = null)
    {
      var ret = false;

      if (element == element2) {
        // Same element!
        ret = true;
      }
      else if (element.IsNullOrHasNoElements() && element2.IsNullOrHasNoElements()) {
        // Both elements are null or have no children
        ret = true;
      }
      else if (element != null && element2 != null && element.HasElements && element2.HasElements) {
        ret = true;
        // Children are compared pairwise by position, so the same children in a different order do
        // not match.
        var iter2 = element2.Elements().GetEnumerator();
        foreach (var child in element.Elements()) {
          if (!iter2.MoveNext()) {
            // ...nothing to compare with!
            if (isDifferenceAllowed == null || !isDifferenceAllowed(child, null)) {
              ret = false;
            }
          }
          else {
            var child2 = iter2.Current;
            if (!child.IsSameName(child2, acceptableNameSubstitutions)) {
              ret = false;
            }
            else {
              // A value mismatch the delegate does not allow ends the comparison at once.
              if (!AreSameValueNodes(child, child2)) {
                if (isDifferenceAllowed == null || !isDifferenceAllowed(child, child2)) {
                  ret = false;
                  break;
                }
              }
              if (!AreSameAttributes(child, child2, ignoreTheseAttributes)) {
                ret = false;
              }
              else if (!child.AreSameChildren(child2, isDifferenceAllowed, acceptableNameSubstitutions, ignoreTheseAttributes)) {
                ret = false;
              }
            }
            if (!ret) {
              break;
            }
          }
        }

        // Is there any more (unaccounted for by us)? Then ... 
        while (ret && iter2.MoveNext()) {
          // ...nothing to compare with!
          if (isDifferenceAllowed == null || !isDifferenceAllowed(null, iter2.Current)) {
            ret = false;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Compares two element's 'value' (ie. the value of node elements (ie. XText))
    /// </summary>
    /// <param name="element"></param>
    /// <param name="element2"></param>
    /// <returns></returns>
    public static bool AreSameValueNodes(XElement element, XElement element2)
    {
      var ret = false;

      if (element == element2) {
        ret = true;
      }
      else if (element != null && element2 != null) {
        ret = true;

        // OfType<XText> also yields CDATA nodes, since XCData derives from XText. Text nodes are
        // compared in order, by value.
        var nodes1 = element.Nodes().OfType<XText>();
        var iter = element2.Nodes().OfType<XText>().GetEnumerator();
        foreach (var node1 in nodes1) {
          if (!iter.MoveNext()) {
            ret = false;
            break;
          }

          var node2 = iter.Current;
          if (node1 != node2) {
            if (node1 == null || node2 == null || node1.Value != node2.Value) {
              ret = false;
              break;
            }
          }
        }

        // Are there leftover ones?
        if (iter.MoveNext()) {
          ret = false;
        }
      }

      return ret;
    }

    /// <summary>
    /// Remove an element and (recursively) it's parents as long as no parents have other elements
    /// (ie. no element element, the element is considered to have no elements.)
    /// </summary>
    /// <param name="element"></param>
    public static void RemoveAndRemoveEmptyParents(this XElement element)
    {
      RemoveEmptiesUp(element, true);
    }

    /// <summary>
    /// A private static helper method for RemoveAndRemoveEmptyParents()
    /// </summary>
    /// <param name="element"></param>
    /// <param name="alwaysRemoveThisOne"></param>
    private static void RemoveEmptiesUp(XElement element, bool alwaysRemoveThisOne = false)
    {
      if (element != null) {
        if (alwaysRemoveThisOne || !element.HasElements) {
          var parent = element.Parent;
          element.Remove();
          // A parent is removed only if it has no child elements left, and the climb stops at the
          // first parent that still has some, or at the root.
          RemoveEmptiesUp(parent, false);
        }
      }
    }

    /// <summary>
    /// Intelligently remove an element from an XElement
    /// </summary>
    /// <param name="element">The element to remove.</param>
    /// <param name="leaveChildren">leaveChildren sets whether to remove child elements
    /// of this node too (if it was empty)/// or  "pop" them up into the parent node and
    /// then remove the node.</param>
    public static void Remove(this XElement element, bool leaveChildren)
    {
      if (element != null) {
        if (leaveChildren) {
          // "Pop" everthing up into the parent before removing.
          foreach (var el in new List<XElement>(element.Elements())) {
            if (el != null) {
              // The child is detached before it is re-added, so the node itself moves rather than
              // being cloned, and order is kept because each one goes just before element.
              el.Remove();
              element.AddBeforeSelf(el);
            }
          }
        }
        element.Remove();
      }
    }

    /// <summary>
    /// Intelligently remove an element and possibly it's children from an XElement.
    /// </summary>
    /// <param name="element">The element to remove.</param>
    /// <param name="names">A HashSet of names of elements to remove.</param>
    /// <param name="searchChildrenIfNecessary">Set to true to perform a possibly recursive search if the element isn't a match.</param>
    public static void Remove(this XElement element, HashSet<XName> names, bool searchChildrenIfNecessary = true)
    {
      if (element != null && names != null && names.Count > 0) {
        // Is it me?
        if (element.IsNamed(names)) {
          element.Remove();
          return;
        }

        // Not us, is it our child???!
        if (searchChildrenIfNecessary) {
          // The list is copied because the removals change element's children during the loop.
          foreach (var el in new List<XElement>(element.Elements())) {
            if (el != null) {
              el.Remove(names, true);
            }
          }
        }
      }
    }

    /// <summary>
    /// If there is an attribute with a given name that exists then returns its value. If not empty string is returned.
    /// </summary>
    /// <param name="element">The element to find the named attribute's value of.</param>
    /// <param name="name">The name of the attribute whose value we'd like to see.</param>
    /// <returns>The value of the attribute named if it exists</returns>
    public static string GetAttributeValue(this XElement element, XName name)
    {
      string value;
      TryGetAttributeValue(element, name, out value);
      return value ?? string.Empty;
    }

    /// <summary>
    /// If there is an attribute with a given name returns if we found it or not. And if so, its value.
    /// The value will be default (empty string) if the attribute is not found.
    /// </summary>
    /// <param name="element">The element to check for the named attribute.</param>
    /// <param name="name">The name of the attribute we're interested in.</param>
    /// <param name="value">The value of the attribute if found</param>
    /// <returns>True if we were able to find the attribute in the element</returns>
    public static bool TryGetAttributeValue(this XElement element, XName name, out string value)
    {
      // An attribute that is not found leaves value as an empty string, never null.
      value = String.Empty;

      if (element != null && name != null) {
        var attribute = element.Attribute(name);
        if (attribute != null) {
          value = attribute.Value;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Gets the value of an element's attribute if it exists. If not then returns the default value
    /// </summary>
    /// <param name="element">The element whose named attribute you're interested in.</param>
    /// <param name="name">The name of the attribute we'd like to get the value of.</param>
    /// <param name="defaultValue">The value to assign if the attribute isn't found or it's value can't be parsed as an int.</param>
    /// <returns>The named attribute's integer value, if it exists and can parse it. Else the default value.</returns>
    public static int GetAttributeValueAs(this XElement element, XName name, int defaultValue)
    {
      string temp;
      int value;
      if (TryGetAttributeValue(element, name, out temp) && int.TryParse(temp, out value)) {
        return value;
      }
      return defaultValue;
    }

    /// <summary>
    /// Determine if an element has no attributes by checking to see if its null or has no attributes
    /// </summary>
    /// <param name="element">The XElement we're checking for attributes</param>
    /// <returns>True only if the element is null, or if it has no attributes.</returns>
    public static bool IsNullOrHasNoAttributes(this XElement element)
    {
      return element == null || !element.HasAttributes;
    }

    /// <summary>
    /// Check if two element have the same attributes. Attribute order doesn't matter.
    /// </summary>
    /// <param name="element">The first element to compare.</param>
    /// <param name="element2">The second element to compare.</param>
    /// <param name="ignoreTheseAttributes">Optional list of attributes to skip.</param>
    /// <returns>True if they have the same attributes. Attribute order doesn't matter.</returns>
    public static bool AreSameAttributes(this XElement element, XElement element2, HashSet<XName> ignoreTheseAttributes = null)
    {
      var ret = false;

      // Same element!
      if (element == element2) {
        ret = true;
      }
      // Both elements have no attributes
      else if (element.IsNullOrHasNoAttributes() && element2.IsNullOrHasNoAttributes()) {
        ret = true;
      }
      else if (element!=null && element2 != null) {
        if (element.HasAttributes || element2.HasAttributes) {
          ret = true;
          var attrs = new Dictionary<XName, string>();
          foreach (var att in element.Attributes()) {
            if (att != null) {
              if (ignoreTheseAttributes == null || !ignoreTheseAttributes.Contains(att.Name)) {
                attrs.Add(att.Name, att.Value);
              }
            }
          }

          var found = 0;
          foreach (var att in element2.Attributes()) {
            if (att != null) {
              if (ignoreTheseAttributes == null || !ignoreTheseAttributes.Contains(att.Name)) {
                string value;
                if (!attrs.TryGetValue(att.Name, out value) || value != att.Value) {
                  ret = false;
                  break;
                }
                found++;
              }
            }
          }

          // Incase they don't have the same count
          if (attrs.Count != found) {
            ret = false;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Copy all of another element's attributes onto this one
    /// </summary>
    /// <param name="destinationElement">The lucky destination element</param>
    /// <param name="sourceElement">The element from which we're copying the attributes, it's attributes will be copied onto this one.</param>
    public static void CopyAttributes(this XElement destinationElement, XElement sourceElement)
    {
      if (destinationElement != null && sourceElement != null) {
        foreach (var att in sourceElement.Attributes()) {
          if (att != null) {
            // SetAttributeValue overwrites an attribute that already exists and adds one that is
            // missing.
            destinationElement.SetAttributeValue(att.Name, att.Value);
          }
        }
      }
    }

    /// <summary>
    /// Copy just the named attributes from another element's instance onto this element's instance
    /// </summary>
    /// <param name="destinationElement">The lucky destination element</param>
    /// <param name="sourceElement">The element from which we're copying the attributes, it's attributes will be copied onto this one.</param>
    public static void CopyNamedAttributes(this XElement destinationElement, XElement sourceElement, params XName[] names)
    {
      if (destinationElement != null && sourceElement != null && names != null) {
        if (sourceElement.HasAttributes) {
          foreach (var name in names) {
            if (name != null) {
              var att = sourceElement.Attribute(name);
              if (att != null) {
                destinationElement.SetAttributeValue(att.Name, att.Value);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Set an attribute's value, but only if there is currently no such attribute of the same name. Can be used
    /// to add a new attribute with no value or an attribute with an empty value or to leave existing, perhaps
    /// valid, attribute be.
    /// </summary>
    /// <param name="element">The element whose attributes you'd like to examine and possibly set/add a new value to.</param>
    /// <param name="name">The name of the attribute</param>
    /// <param name="value">The value the attribute should have if there currently is no attribute with that same name.</param>
    public static void SetAttributeValueIfMissing(this XElement element, XName name, string value)
    {
      if (element != null && name != null && element.Attribute(name) == null) {
        element.SetAttributeValue(name, value);
      }
    }

    /// <summary>
    /// Returns a list of all the attributes from a given element
    /// </summary>
    /// <param name="element">The element whose child elements interest us.</param>
    /// <returns>A list of elements that then given element is the parent for, if any.</returns>
    public static List<XAttribute> AttributesToList(this XElement element)
    {
      var list = new List<XAttribute>();
      if (element != null && element.HasAttributes) {
        foreach (var att in element.Attributes()) {
          list.Add(att);
        }
      }

      return list;
    }

    /// <summary>
    /// Copy an element's instance, add it to the destination instance
    /// </summary>
    /// <param name="destination"></param>
    /// <param name="element"></param>
    public static void AddCopy(this XElement destination, XElement element)
    {
      if (destination != null && element != null) {
        try {
          // The copy constructor makes a deep copy, so the source element stays where it is. Any
          // exception is ignored and nothing is added.
          var copyElement = new XElement(element);
          destination.Add(copyElement);
        }
        catch (Exception) {
        }
      }
    }

    /// <summary>
    /// Searches for the first one and returns it, if not found then creates one with that name an returns it trying to keep the 
    /// element appends at the beginning of the element list
    /// </summary>
    /// <param name="element"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static XElement FirstOrInsertNew(this XElement element, XName name)
    {
      XElement child = null;

      if (element != null && name != null) {
        child = element.Element(name);

        // If it doesn't exist then create it then...
        if (child == null) {
          child = new XElement(name);

          XElement fe = null;
          if (element.HasElements) {
            // The new child goes before the first child element, so text or comment nodes ahead of
            // it stay ahead.
            fe = element.Elements().FirstOrDefault();
          }

          // Append on the end if no child element exists, else before
          // what is supposed to be the first element...
          if (fe == null) {
            element.Add(child);
          }
          else {
            fe.AddBeforeSelf(child);
          }
        }
      }
      return child;
    }

    /// <summary>
    /// Searches for the first element and any decendants that are named any one  of the names provided
    /// </summary>
    /// <param name="source">The XElement whose instances to search.</param>
    /// <param name="obtainTheseNames">A collection of names of XElements that to search for.</param>
    /// <param name="howManyAreAllowedToExist">The number of instances of any one of the names that are allowed to exist.</param>
    /// <param name="notAllowedToHaveTheseNames">A collection of names that shouldn't be encountered above an xElement to otain and still be allowed</param>
    /// <returns>The first such XElement found to exist. There may be more than one (but knowing exactly how many is failing if it's over the value expected.)</returns>
    public static XElement Obtain(this XElement source, HashSet<XName> obtainTheseNames, int howManyAreAllowedToExist, HashSet<XName> notAllowedToHaveTheseNames = null)
    {
      XElement firstFound = null;

      Obtain(source, obtainTheseNames, ref howManyAreAllowedToExist, notAllowedToHaveTheseNames, ref firstFound);

      // The counter drops below zero when there are too many matches or when a forbidden name is
      // met. For example, with 1 allowed and two matches it ends at -1, and null is returned.
      if (howManyAreAllowedToExist >= 0) {
        return firstFound;
      }

      return null;
    }

    private static void Obtain(XElement source, HashSet<XName> obtainTheseNames, ref int howManyAreAllowedToExist, HashSet<XName> notAllowedToHaveTheseNames, ref XElement firstFound)
    {
      // If the element is valid then...
      if (source != null && obtainTheseNames != null) {
        // Search this element's list if there is one...
        foreach (var item in source.Elements()) {
          // item should never be null, but if so ignore it!
          if (item != null) {
            // First stop if something not allowed is found...
            if (notAllowedToHaveTheseNames != null && notAllowedToHaveTheseNames.Contains(item.Name)) {
              // A forbidden name stops the whole search, even if a match was already found.
              howManyAreAllowedToExist = -1;
            }
            // If it matches then decrement the counter since is was found...
            else if (obtainTheseNames.Contains(item.Name)) {
              if (firstFound == null) {
                firstFound = item;
              }
              howManyAreAllowedToExist--;
            }
            // Else search it's children...
            else {
              // Only non-matching elements are searched further; the children of a matched element
              // are never counted.
              Obtain(item, obtainTheseNames, ref howManyAreAllowedToExist, notAllowedToHaveTheseNames, ref firstFound);
            }
            // If we're done here then stop, don't waste any more effort on this...
            if (howManyAreAllowedToExist < 0) {
              break;
            }
          }
        }
      }
    }
    #endregion
  }
}
