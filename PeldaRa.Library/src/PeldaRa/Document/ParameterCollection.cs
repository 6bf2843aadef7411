/*
 * Keeps an ordered list of name/value string pairs and saves it as the attributes of a single XML
 * element named Object. SetValue updates the first entry with the same name or appends a new one.
 * The GetValue overloads return null or a caller default when nothing matches. ReadXml discards
 * the current list and rebuilds it from the attributes of the next element.
 */
using System.Collections.Generic;
using System.Xml;
using System;

namespace PeldaRa.Document
{
	[Serializable]
	public class ParameterCollection
	{
		public List<Parameter> Parameters = new List<Parameter>();

		/// <summary>
		/// Linear scan using ordinal, case-sensitive string equality, where the first match wins.
		/// </summary>
		public Parameter GetParameter(string name)
		{
			foreach (var item in Parameters)
				if (item.Name == name)
					return item;

			return null;
		}

		public void SetValue(string name, string val)
		{
			Parameter p = GetParameter(name);

			if (p == null)
				Parameters.Add(new Parameter(name, val));
			else
				p.Value = val;
		}

		public string GetValue(string name)
		{
			Parameter p = GetParameter(name);

			if (p != null)
				return p.Value;
			return null;
		}

        public string GetValue(string name, string defaultString)
        {
            Parameter p = GetParameter(name);

            if (p != null)
                return p.Value;
            return defaultString;
        }

		public bool WriteXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Object");
			foreach (Parameter par in Parameters)
			{
				xmlOut.WriteAttributeString(par.Name, par.Value);
			}
			xmlOut.WriteEndElement();
			return true;
		}

		public void ReadXml(XmlTextReader xmlIn)
		{
			PeldaRa.Library.Tools.XML.MoveToNextElement(xmlIn);
			this.Parameters.Clear();

			// Each attribute becomes one Parameter in document order, and an element with no
			// attributes leaves the list empty.
			for (int i = 0, len = xmlIn.AttributeCount; i < len; i++)
			{
				xmlIn.MoveToAttribute(i);
				Parameter p = new Parameter(xmlIn.Name, xmlIn.Value);
				this.Parameters.Add(p);
			}
		}
	}

	public class Parameter
	{
		public Parameter(string name, string value)
		{
			Name = name;
			Value = value;
		}
		public string Name = "";
		public string Value = "";
	}
}
