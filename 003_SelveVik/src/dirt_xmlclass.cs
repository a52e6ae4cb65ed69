/*
 * Builds an in-memory XML-like tree and writes it out as tab-indented text. Each fcXmlElement
 * holds a name, an optional text value, ordered attributes and child elements, plus Before and
 * After strings written around its tag. Adding a child through any of the add or insert methods
 * sets the child's Parent to the receiving element. Serialize walks the tree depth first, one tab
 * deeper per level, and ToString captures that output through a MemoryStream. fcXmlAttribute is a
 * name/value pair rendered as name="value".
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace SelveVik
{
  public class fcXmlElement
  {
    public  string   Before=null, After=null;
    public  List<fcXmlElement>   Children=new List<fcXmlElement>();
    public  fcXmlElement Parent;
    public  string   Name=null;
    public  string   Value=null;
    public  List<fcXmlAttribute> Attributes=new List<fcXmlAttribute>();

    /// <summary>
    /// The parent must be non-null, because the element attaches itself through parent.AddElement.
    /// </summary>
    public fcXmlElement(string name,fcXmlElement parent)
    {
      Name = name;
      parent.AddElement(this);
    }

    public fcXmlElement(string name)
    {
      Name = name;
    }
    /// <summary>
    /// Returns the same element so calls can be chained; a null element is ignored and yields null,
    /// and the same element may be added more than once.
    /// </summary>
    public fcXmlElement AddElement(fcXmlElement elem)
    {
      if(null==elem)
        return null;

      elem.Parent = this;
      Children.Add(elem);
      return elem;
    }

    public fcXmlElement InsertElementAtStart(fcXmlElement elem)
    {
      return InsertElementAtIndex(elem,0);
    }

    /// <summary>
    /// List.Insert throws ArgumentOutOfRangeException unless index is between 0 and Children.Count.
    /// </summary>
    public fcXmlElement InsertElementAtIndex(fcXmlElement elem,int index)
    {
      if(null==elem)
        return null;

      elem.Parent = this;
      Children.Insert(index,elem);
      return elem;
    }

    public void AddElements(fcXmlElement[] elems)
    {
      foreach(fcXmlElement elem in elems)
        this.AddElement(elem);
    }


    /// <summary>
    /// Returns the first child whose name matches exactly (case-sensitive), or null when none does.
    /// </summary>
    public fcXmlElement GetChildElement(string name)
    {
      foreach (fcXmlElement elem in Children)
        if (elem.Name == name)
          return elem;
      return null;
    }
      
    /// <summary>
    /// Duplicate attribute names are kept; GetAttribute later returns only the first one.
    /// </summary>
    public fcXmlElement AddAttribute(fcXmlAttribute attr)
    {
      Attributes.Add(attr);
      return this;
    }

    public fcXmlElement AddAttribute(string name,string value)
    {
      AddAttribute(new fcXmlAttribute(name,value));
      return this;
    }

    public fcXmlElement AddAttributes(fcXmlAttribute[] attrs)
    {
      foreach(fcXmlAttribute attr in attrs)
        AddAttribute(attr);

      return this;
    }

    public fcXmlAttribute GetAttribute(string name)
    {
      foreach (fcXmlAttribute attr in Attributes)
        if (attr.Name == name)
          return attr;
      return null;
    }

    public fcXmlElement SetValue(string value)
    {
      Value = value;
      return this;
    }
    public void Serialize(StreamWriter sw)
    {
      Serialize(sw,0);
    }

    /// <summary>
    /// Example: root a with child b whose value is x gives "&lt;a&gt;", then
    /// "\r\n\t&lt;b&gt;x&lt;/b&gt;", then "\r\n&lt;/a&gt;".
    /// </summary>
    public void Serialize(StreamWriter sw,int indentLevel)
    {

      string indent = new String('\t',indentLevel);

      if (!(Before == null || Before == ""))
        sw.Write(indent + Before);

      // Nested elements start on a new line; the root at level 0 does not.
      if (indentLevel > 0)
        sw.Write("\r\n");

      sw.Write(indent + "<" + Name);
      foreach (fcXmlAttribute attr in Attributes)
        sw.Write(" " + attr.Serialize());

      // An element with no children and no value is written self-closing, as <name/>.
      bool isEmpty = (Children == null || Children.Count == 0) &&
                     (Value == null || Value.Length == 0);

      if (isEmpty)
      {
        sw.Write("/>");
      }
      else
      {
        sw.Write(">");

        foreach (fcXmlElement elem in Children)
        {
          elem.Serialize(sw,indentLevel + 1);
        }
        // Text comes after all children; if it ends with a line break, the indent is added so the
        // closing tag lines up with the opening tag.
        if (!(Value == null || Value == ""))
        {
          sw.Write(Value);
            if (Value.EndsWith("\r\n"))
              sw.Write(indent);
        }
        else
        {
          // With children but no value, the closing tag goes on its own line at this element's
          // indent.
          sw.Write("\r\n" + indent);
        }
        sw.Write("</" + Name + ">");
      }

      if (!(After == null || After == ""))
        sw.Write(indent + After);

      // Each level flushes, so the whole subtree is in the underlying stream when the outer call
      // returns.
      sw.Flush();
    }

    public string ToString()
    {
      using (MemoryStream ms = new MemoryStream())
      {
        using (StreamWriter sw = new StreamWriter(ms))
        {
          using (StreamReader sr = new StreamReader(ms))
          {
            Serialize(sw);
            // Serialize has already flushed the writer, so rewinding lets the reader see
            // everything written.
            ms.Position = 0;

            return sr.ReadToEnd();
          }
        }
      }
    }
  }

  public class fcXmlAttribute
  {
    public  string    Name=null;
    public  string    Value=null;
    public fcXmlAttribute(string name,string value)
    {
      Name  = name;
      Value = value;
    }

    /// <summary>
    /// Example: name id with value 7 gives id="7".
    /// </summary>
    public string Serialize()
    {
      return Name + "=\"" + Value + "\"";
    }
  }
}
