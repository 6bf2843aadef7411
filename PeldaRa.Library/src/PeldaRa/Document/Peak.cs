/*
 * Describes one peak by pixel index, position, value and caption. It can be written to and read
 * from a Peak element, and Clone copies it member by member.
 */
using System.Windows;
using PeldaRa.Library.Tools;
using System.Xml;


namespace PeldaRa.Document
{
	public class Peak
	{
		#region Construction
		public Peak()
		{
		}
		#endregion

		#region Member
		public int PixelPosition		= 0;
		public double Position			= 0.0;
		public double Value				= 0.0;
		public string Caption			= "";
		#endregion

		#region Calculated Value
		public string ValueString
		{
			// One decimal in the current culture; for example 12.34 becomes 12.3.
			get	{return Value.ToString("#0.0"); }
		}
		#endregion
		public void	WriteXml(XmlTextWriter	xmlOut)
		{
			xmlOut.WriteStartElement("Peak");

			xmlOut.WriteAttributeString("PixelPosition", PixelPosition.ToString());
			xmlOut.WriteAttributeString("Position", XML.DoubleToString(Position, false));
			xmlOut.WriteAttributeString("Value", XML.DoubleToString(Value, false));
			xmlOut.WriteAttributeString("Caption", Caption);
	
			xmlOut.WriteEndElement();
		}
		public	void	ReadXml(XmlTextReader xmlIn)
		{
			// Missing attributes fall back to zero and an empty caption.
			PixelPosition	= (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "PixelPosition", "0"));
			Position		= XML.StringToDouble(XML.GetAttribute(xmlIn, "Position", "0"));
			Value			= XML.StringToDouble(XML.GetAttribute(xmlIn, "Value", "0"));
			Caption			= XML.GetAttribute(xmlIn, "Caption", "");
		}

		public Peak Clone()
		{
			return new Peak() {
				PixelPosition = this.PixelPosition,
				Position = this.Position,
				Caption = this.Caption,
				Value = this.Value
			};
		}

		public override string ToString()
		{
			// Position gets three decimals and the value is rounded to a whole number; for example
			// pixel 12, position 532.1468 and value 1023.6 give 12;532.147;1024.
			return PixelPosition.ToString()+";"+ Position.ToString("#0.000") + ";"+Value.ToString("#0");
		}
	}
}
