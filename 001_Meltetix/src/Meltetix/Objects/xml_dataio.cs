namespace Meltetix.Objects
{
	using System.Xml.Serialization;

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("ioBarc", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute("Barc", Namespace="http://wellarex.com/schemas/Barc/1.4/requestCommands.xsd", IsNullable=false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DataIn : System.ICloneable
	{
		private Setup setup;
		private Commands commands;
		private Error error;

		/// <remarks/>
		[System.Xml.Serialization.XmlElement(Namespace = "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd")]
		public Setup Setup
		{
			get
			{
				return this.setup;
			}
			set
			{
				this.setup = value;
			}
		}

		/// <remarks/>
		public Commands Commands
		{
			get
			{
				return this.commands;
			}
			set
			{
				this.commands = value;
			}
		}

		/// <remarks/>
		public Error Error
		{
			get
			{
				return this.error;
			}
			set
			{
				this.error = value;
			}
		}

		/// <summary>
		/// Do Xml z objektu.
		/// </summary>
		/// <returns></returns>
		internal static System.Xml.XmlDocument Serialization(DataIn barc)
		{
			System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
			ns.Add("ioBarc", "http://wellarex.com/schemas/Barc/1.4/requestCommands.xsd");
			ns.Add("ioBarcSetup", "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd");
			return Ixneren.Tools.Xml.Serialization.Serialization.Serialize(barc, typeof(DataIn), ns);
		}

		/// <summary>
		/// Do Xml z objektu.
		/// </summary>
		/// <returns></returns>
		internal static string SerializationToStr(DataIn barc)
		{
			System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
			ns.Add("ioBarc", "http://wellarex.com/schemas/Barc/1.4/requestCommands.xsd");
			ns.Add("ioBarcSetup", "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd");
			return Ixneren.Tools.Xml.Serialization.Serialization.SerializeToStr(barc, typeof(DataIn), ns);
		}

		/// <summary>
		/// Z xml vytvorenie objektu.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		internal static DataIn Deserialization(string path)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(path);

			string xml = ChangeBadPrefix(doc);
			return Ixneren.Tools.Xml.Serialization.Serialization.DeserializeFromString(xml, typeof(DataIn)) as DataIn;
		}

		/// <summary>
		/// Z xml vytvorenie objektu.
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		internal static DataIn DeserializationFromString(string xml)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(xml);

			xml = ChangeBadPrefix(doc);
			return Ixneren.Tools.Xml.Serialization.Serialization.DeserializeFromString(xml, typeof(DataIn)) as DataIn;
		}

		/// <summary>
		/// Zmena zlého prefixu.
		/// </summary>
		public static string ChangeBadPrefix(System.Xml.XmlDocument d)
		{
			string xml = d.InnerXml;

			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.LoadXml(xml);

				// Vytvorenie Namespace manager-a
				System.Xml.XmlNamespaceManager xmlns = new System.Xml.XmlNamespaceManager(doc.NameTable);
				xmlns.AddNamespace("ioBarc", "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd");

				System.Xml.XmlNode node = doc.SelectSingleNode("//ioBarc:Setup", xmlns);
				if (node == null) return xml; // neobsahuje Setup

				// Zmena zlých prefixov.
				ChangePrefix(node);

				// Nový dokument so zmeneným prefixom.
				xml = doc.InnerXml;
			}
			catch (System.Exception ex)
			{
				Ixneren.Tools.TraceS.Trace.TraceData(System.Diagnostics.TraceEventType.Error, 0, ex);
			}

			return xml;
		}

		/// <summary>
		/// Nahradí prefix za ioBarcSetup.
		/// </summary>
		/// <param name="node"></param>
		internal static void ChangePrefix(System.Xml.XmlNode node)
		{
			ChangePrefix(node, "ioBarcSetup");
		}

		/// <summary>
		/// Nahradí prefix
		/// </summary>
		/// <param name="node"></param>
		/// <param name="prefix"></param>
		internal static void ChangePrefix(System.Xml.XmlNode node, string prefix)
		{
			// Vstúpi do detí.
			foreach (System.Xml.XmlNode n in node.ChildNodes) ChangePrefix(n, prefix);

			// Zmena prefixu aktuálneho Node.
			node.Prefix = prefix;
		}

		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute("Barc", Namespace="http://wellarex.com/schemas/Barc/1.4/answerCommands.xsd", IsNullable=false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class DataOut : System.ICloneable
	{
		private Error error;
		private Setup setup;
		private Commands commands;

		/// <remarks/>
		public Error Error
		{
			get
			{
				return this.error;
			}
			set
			{
				this.error = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElement(Namespace = "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd")]
		public Setup Setup
		{
			get
			{
				return this.setup;
			}
			set
			{
				this.setup = value;
			}
		}

		/// <remarks/>
		public Commands Commands
		{
			get
			{
				return this.commands;
			}
			set
			{
				this.commands = value;
			}
		}


		/// <summary>
		/// Do Xml z objektu.
		/// </summary>
		/// <returns></returns>
		internal static System.Xml.XmlDocument Serialization(DataOut dataOut)
		{
			System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
			ns.Add("ioBarc", "http://wellarex.com/schemas/Barc/1.4/answerCommands.xsd");
			ns.Add("ioBarcSetup", "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd");
			return Ixneren.Tools.Xml.Serialization.Serialization.Serialize(dataOut, typeof(DataOut), ns);
		}

		/// <summary>
		/// Do Xml z objektu.
		/// </summary>
		/// <returns></returns>
		internal static string SerializationToStr(DataOut dataOut)
		{
			System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
			ns.Add("ioBarc", "http://wellarex.com/schemas/Barc/1.4/answerCommands.xsd");
			ns.Add("ioBarcSetup", "http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd");
			return Ixneren.Tools.Xml.Serialization.Serialization.SerializeToStr(dataOut, typeof(DataOut), ns);
		}

		/// <summary>
		/// Z xml vytvorenie objektu.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		internal static DataOut Deserialization(string path)
		{
			return Ixneren.Tools.Xml.Serialization.Serialization.Deserialize(path, typeof(DataOut)) as DataOut;
		}

		/// <summary>
		/// Z xml vytvorenie objektu.
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		internal static DataOut DeserializationFromString(string xml)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(xml);

			xml = DataIn.ChangeBadPrefix(doc);
			return Ixneren.Tools.Xml.Serialization.Serialization.DeserializeFromString(xml, typeof(DataOut)) as DataOut;
		}

		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://wellarex.com/schemas/Barc/1.4/setupDevice.xsd", IsNullable=false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Setup : System.ICloneable
	{
		private Device device;
		private string backupFile;

		/// <remarks/>
		public Device Device
		{
			get
			{
				return this.device;
			}
			set
			{
				this.device = value;
			}
		}

		/// <remarks/>
		public string BackupFile
		{
			get
			{
				return this.backupFile;
			}
			set
			{
				this.backupFile = value;
			}
		}
		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}

	/// <remarks/>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class RS232 : System.ICloneable
	{
		private string port;
		private int speed;
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Port
		{
			get
			{
				return this.port;
			}
			set
			{
				this.port = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int Speed
		{
			get
			{
				return this.speed;
			}
			set
			{
				this.speed = value;
			}
		}
		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}

	/// <remarks/>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class TCPIP : System.ICloneable
	{
		/// <summary>
		/// Kategória Základné.
		/// </summary>
		public const string CategoryBasic = "1. Základné";

		/// <summary>
		/// Kategória Rozšírené.
		/// </summary>
		public const string CategoryTimes = "2. Rozšírené";

		/// <remarks/>
		[System.Xml.Serialization.XmlIgnore()]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DisplayName("URL adresa servera")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(100)]
		[System.ComponentModel.Category(CategoryBasic)]
		[System.ComponentModel.Description("URL adresa servera. Napríklad \"net.tcp://192.168.1.2:21209/POSServer\"")]
		public string ServerUrl
		{
			get { return Meltetix.Classes.ServerServices.BarcServiceHost.GetUrlAddress(this.IP, this.Port); }
		}

		/// <summary>
		/// Premenna obsahujúca IP adresu.
		/// </summary>
		private string serverIP = "localhost";


		/// <remarks/>
		[System.ComponentModel.DisplayName("Názov (IP adresa) servera")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(100)]
		[System.ComponentModel.Category(CategoryBasic)]
		[System.ComponentModel.Description("Názov alebo IP adresa počítača, na ktorom je spustený lorviTo POS Manažér Server")]
		[System.ComponentModel.Browsable(true)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string IP
		{
			get { return this.serverIP; }
			set { this.serverIP = value; }
		}

		/// <summary>
		/// Premenna obsahujúca komunikačný port.
		/// </summary>
		private int serverPort = 21210;

		/// <remarks/>
		[System.ComponentModel.DisplayName("Kominikačný port")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(110)]
		[System.ComponentModel.Category(CategoryBasic)]
		[System.ComponentModel.Description("Port, na ktorom počúva lorviTo POS Manažér Server")]
		[System.ComponentModel.Browsable(true)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int Port
		{
			get
			{
				return this.serverPort;
			}
			set
			{
				if (value < 1 || value > 65535) return;
				this.serverPort = value;
			}
		}

		/// <summary>
		/// Maximálny čas na otvorenie spojenia.
		/// </summary>
		private int openTimeout = 5;

		/// <remarks/>
		[System.ComponentModel.DisplayName("Max. čas otvorenia (s)")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(410)]
		[System.ComponentModel.Category(CategoryTimes)]
		[System.ComponentModel.Description("Maximálny čas (v sekundách), ktorý sa bude snažiť otvoriť spojenie. Pre lokálnu sieť odporúčame 5s, pre VPN 20s.")]
		[System.ComponentModel.Browsable(true)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int OpenTimeout
		{
			get { return this.openTimeout; }
			set { this.openTimeout = value; }
		}

		/// <summary>
		/// Maximálny čas na odoslanie dát.
		/// </summary>
		private int sendTimeout = 1800; // = 30 min

		/// <remarks/>
		[System.ComponentModel.DisplayName("Max. čas posielania (s)")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(420)]
		[System.ComponentModel.Category(CategoryTimes)]
		[System.ComponentModel.Description("Maximálny čas (v sekundách), ktorý sa bude snažiť odoslať dáta. Server príjme dáta len vtedy, keď nevykonáva inú požiadavku, takže je potrebné počítať s časom vykonávania inej požiadavky (predaj alebo iné).  Pre lokálnu sieť odporúčame 60s, pre VPN 60s.")]
		[System.ComponentModel.Browsable(true)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int SendTimeout
		{
			get { return this.sendTimeout; }
			set { this.sendTimeout = value; }
		}

		/// <summary>
		/// Maximálny čas na prijatie spojenia (čakanie na odpoveď).
		/// </summary>
		private int receiveTimeout = 3600; // = 60 min

		/// <remarks/>
		[System.ComponentModel.DisplayName("Max. čas na odpoveď (s)")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(430)]
		[System.ComponentModel.Category(CategoryTimes)]
		[System.ComponentModel.Description("Maximálny čas (v sekundách), ktorý bude čakať na odpoveď od servera. Pre lokálnu sieť odporúčame 600s, pre VPN 600s.")]
		[System.ComponentModel.Browsable(true)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int ReceiveTimeout
		{
			get { return this.receiveTimeout; }
			set { this.receiveTimeout = value; }
		}

		/// <summary>
		/// Maximálny čas na zatvorenie spojenia.
		/// </summary>
		private int closeTimeout = 5;

		/// <remarks/>
		[System.ComponentModel.DisplayName("Max. čas zatvorenia (s)")]
		[Ixneren.Tools.ComponentModel.Design.OrderPropertyAttribute(440)]
		[System.ComponentModel.Category(CategoryTimes)]
		[System.ComponentModel.Description("Maximálny čas (v sekundách), ktorý sa bude snažiť zatvoriť spojenie. Pre lokálnu sieť odporúčame 5s, pre VPN 20s.")]
		[System.ComponentModel.Browsable(true)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int CloseTimeout
		{
			get { return this.closeTimeout; }
			set { this.closeTimeout = value; }
		}


		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}

	/// <remarks/>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class FILE : System.ICloneable
	{
		private string outFile;
		private string inFile;
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string OutFile
		{
			get
			{
				return this.outFile;
			}
			set
			{
				this.outFile = value;
			}
		}
		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string InFile
		{
			get
			{
				return this.inFile;
			}
			set
			{
				this.inFile = value;
			}
		}

		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}


	/// <remarks/>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Commands : System.Collections.Generic.List<Command>, System.ICloneable
	{
		/// <summary>
		/// A new command will add.
		/// </summary>
		/// <param name="cmd">The command will add.</param>
		public Command Add(Command cmd)
		{
			// Search the command.
			foreach (Command c in this)
			{
				// If command has been added, The error will replace.
				if (c.OperationType == cmd.OperationType)
				{
					if (c.Error == null && cmd.Error != null) c.Error = cmd.Error;
					return c;
				}
			}

			// Initialize a new command for collection.
			base.Add(cmd);

			return cmd;
		}

		public object Clone()
		{
			return ObjectCreator.CreateDeepClone(this.MemberwiseClone());
		}
	}
}
