/*
 * Represents a rotatable mirror in the designer that passes light-source beams from input
 * connectors to output connectors. Assigning Type or State calls Init, which picks the picture for
 * that combination and shows it as Content. CreateConnectorList then anchors its connectors on
 * that same picture, so Init must have run first. ReadXml and WriteXml persist Type, under the
 * attribute name "Style", and SetPositionEachTime. GetOutConnectorByState uses the connector names
 * set up in CreateConnectorList to decide where an incoming beam leaves, or returns null where it
 * stops.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PeldaRa.Designer.Classes;
using PeldaRa.Library.Hardware.ArduinoHardware;
using PeldaRa.Library.Tools;

namespace PeldaRa.Designer.Objects
{
	public class MirrorObject : DesignerItem
	{
		/// <summary>
		/// Puts the item in the Mirror group, allows rotation and stacks it at z-index 4. No image
		/// is created here, so image stays null until Type or State is assigned.
		/// </summary>
		public MirrorObject()
		{
			Group = ItemTypes.Mirror;
			CanRotate = true;
			ZIndex = 4;
		}

		/// <summary>
		/// The style is looked up only after base initialisation, from a dictionary loaded from the
		/// pack URI. A missing "MirrorObjectStyle" key leaves Style null.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			var resourceDictionary = new ResourceDictionary();
			resourceDictionary.Source = new Uri("/Setup.System;component/Designer/Resources.xaml", UriKind.RelativeOrAbsolute);
			this.Style = (Style)resourceDictionary[("MirrorObjectStyle")];
		}

		#region Variables

		/// <summary>
		/// The picture currently shown as Content. Init replaces it, and every Connector built by
		/// CreateConnectorList is anchored to whichever instance is current at that moment.
		/// </summary>
		private Image image = null;

		#endregion

		#region Properties

		/// <summary>
		/// Setting Type rebuilds the picture through Init. Connectors are rebuilt only when
		/// CreateConnectorList is called again, so a caller changing Type should call it afterwards
		/// to match the new layout.
		/// </summary>
		private MirrorType type = MirrorType.Extern_1in2Out;
		public MirrorType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
				Init();
			}
		}

		/// <summary>
		/// Only stored here and round-tripped through the "SetPositionEachTime" XML attribute;
		/// nothing in this class reads it otherwise.
		/// </summary>
		private bool setPositionEachTime = false;
		public bool SetPositionEachTime
		{
			get
			{
				return setPositionEachTime;
			}
			set
			{
				setPositionEachTime = value;
			}
		}

		public bool InvertOutput { get; set; }

		/// <summary>
		/// Starts as Closed. Like Type, each assignment calls Init, so the picture always follows
		/// the current state.
		/// </summary>
		private MirrorState state = MirrorState.Closed;
		public MirrorState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
				Init();
			}
		}

		#endregion

		#region Functions

		/// <summary>
		/// Chooses the picture from Type first, then State. Undefined always uses the plain
		/// MirrorExtern picture. For Extern_2in2Out, Opened also uses that plain picture rather
		/// than the Opened variant.
		/// </summary>
		public void Init()
		{
			switch (Type)
			{
				case MirrorType.Extern_1in2Out:
					switch (state)
					{
						case MirrorState.Undefined:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExtern.png");
							break;

						case MirrorState.Opened:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExternOpened.png");
							break;

						case MirrorState.Closed:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExternClosed.png");
							break;
					}
					break;

				case MirrorType.Extern_2in1Out:
					switch (state)
					{
						case MirrorState.Undefined:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExtern.png");
							break;

						case MirrorState.Opened:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExternOpened.png");
							break;

						case MirrorState.Closed:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExternClosed.png");
							break;
					}
					break;

				case MirrorType.Extern_2in2Out:
					switch (state)
					{
						case MirrorState.Undefined:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExtern.png");
							break;

						case MirrorState.Opened:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExtern.png");
							break;

						case MirrorState.Closed:
							image = GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExternClosed.png");
							break;
					}
					break;
			}
			// A new Loaded handler is attached to each new image. It builds the adorner layer only
			// when the item sits in a designer that is editable, so read-only views get no
			// adorners.
			image.Loaded += delegate { if (Designer != null && Designer.IsEditable) CreateAdornerLayer(); };
			Content = image;
		}

		/// <summary>
		/// Always returns the Closed picture, whatever Type and State are, rather than the picture
		/// Init would choose.
		/// </summary>
		public override UIElement CreateContent()
		{
			return GetImageFromResource("Settings.Setup.Designer.Objects.Mirror.MirrorExternClosed.png");
		}

		/// <summary>
		/// Clears and rebuilds the connectors so they match Type: three for the one-sided types and
		/// four for Extern_2in2Out. Each connector accepts only LightSource items. Placement picks
		/// the edge and RotationAngle turns the connector to face it. For example, Extern_1in2Out
		/// has "in 1" on the left, "out 1" on the right and "out 2" at the bottom. Extern_2in1Out
		/// mirrors this, with "in 1" on the right and "out 1" on the left.
		/// </summary>
		public override void CreateConnectorList()
		{
			Connectors.Clear();

			switch (Type)
			{
				case MirrorType.Extern_1in2Out:
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 90, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 90, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 180, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					break;

				case MirrorType.Extern_2in1Out:
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = -90, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 0, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = -90, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					break;

				case MirrorType.Extern_2in2Out:
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleLeft,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 90, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "in 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.In, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.TopCenter,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 180, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 1", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.BottomCenter,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 180, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					Connectors.Add(new Connector(image, new ConnectorInfo { Name = "out 2", Parent = this, ConnectionTypes = new List<ItemType> { new ItemType(ItemTypes.LightSource, 0, new Point()) },
						Direction = ConnectorType.Out, Style = ConnectionStyle.ConnectLine, Placement = ConnectorPlacement.MiddleRight,
						Offset = new Point { X = 0, Y = 0 }, RotationAngle = 90, RotationCenter = new Point { X = 0.5, Y = 1 } }));
					break;
			}
		}

		#region XmlSerializer

		/// <summary>
		/// Returns false without touching any properties if the base fails. A missing "Style"
		/// attribute falls back to Extern_1in2Out, and because that goes through the Type setter,
		/// Init reloads the picture during loading. A missing "SetPositionEachTime" falls back to
		/// false.
		/// </summary>
		public override bool ReadXml(XmlTextReader xmlIn)
		{
			if (!base.ReadXml(xmlIn))
				return false;
			Type = (MirrorType)XML.ConvertFromString(typeof(MirrorType), XML.GetAttribute(xmlIn, "Style", MirrorType.Extern_1in2Out.ToString()));
			SetPositionEachTime = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "SetPositionEachTime", false.ToString()));
			return true;
		}

		/// <summary>
		/// The attribute names here must stay identical to the ones ReadXml looks for, or saved
		/// mirrors reload with default values.
		/// </summary>
		public override bool WriteXml(XmlTextWriter xmlOut)
		{
			if (!base.WriteXml(xmlOut))
				return false;
			xmlOut.WriteAttributeString("Style", XML.ConvertToString(Type));
			xmlOut.WriteAttributeString("SetPositionEachTime", SetPositionEachTime.ToString());
			return true;
		}

		#endregion

		#region IBeamCalculator

		/// <summary>
		/// Maps an incoming connector to an outgoing one by its name. The names must match those
		/// given in CreateConnectorList. Null means the beam ends here, and this applies to every
		/// Undefined state.
		/// </summary>
		public override Connector GetOutConnectorByState(Connector inConnector)
		{
			switch (Type)
			{
				// "in 1" leaves by "out 1" when Opened and by "out 2" when Closed. Any other
				// connector gets null.
				case MirrorType.Extern_1in2Out:
					if (inConnector.Info.Name == "in 1")
					{
						if (State == MirrorState.Opened)
							return GetConnectorByName("out 1");
						if (State == MirrorState.Closed)
							return GetConnectorByName("out 2");
					}
					break;

				// Both inputs feed "out 1", but only one at a time: "in 1" passes only when
				// Opened, and any other connector passes only when Closed.
				case MirrorType.Extern_2in1Out:
					if (inConnector.Info.Name == "in 1")
					{
						if (State == MirrorState.Opened)
							return GetConnectorByName("out 1");
						return null;
					}
					else
					{
						if (State == MirrorState.Closed)
							return GetConnectorByName("out 1");
						return null;
					}

				// With "in 1": Opened gives "out 2" and Closed gives "out 1". With any other
				// connector: Opened gives "out 1" and Closed blocks the beam.
				case MirrorType.Extern_2in2Out:
					if (inConnector.Info.Name == "in 1")
					{
						if (State == MirrorState.Opened)
							return GetConnectorByName("out 2");
						if (State == MirrorState.Closed)
							return GetConnectorByName("out 1");
					}
					else
					{
						if (State == MirrorState.Opened)
							return GetConnectorByName("out 1");
						if (State == MirrorState.Closed)
							return null;
					}
					break;
			}
			return null;
		}

		#endregion

		#endregion
	}
}
