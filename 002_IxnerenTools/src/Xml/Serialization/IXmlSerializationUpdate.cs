using System;

namespace Ixneren.Tools.Xml.Serialization
{
	/// <summary>
	/// Rozhranie pre triedy, ktory mozu aktualizovat svoje verzie
	/// </summary>
	public interface IXmlSerializationUpdate
	{
		/// <summary>
		/// Verzia triedy v majtualnom stave
		/// </summary>
		string Version
		{
			// Version and RequestVersion are strings, while Update and GetNewVersion use
			// System.Version, so implementers convert between the two.
			get;
			set;
		}

		/// <summary>
		/// Verzia v ktorej zavolat metodu Update
		/// </summary>
		string RequestVersion
		{
			get;
		}

		/// <summary>
		/// Zavola aktual7izaciu aktualnej verzie k newVersion
		/// </summary>
		SerializationUpdateStatus Update(Version newVersion);

		/// <summary>
		/// Vrati verziu, na ktoru sa pri sirializace ma pouzit
		/// </summary>
		Version GetNewVersion(Version version);
	}
}
