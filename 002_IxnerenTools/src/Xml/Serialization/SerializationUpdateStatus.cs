namespace Ixneren.Tools.Xml.Serialization
{
	/// <summary>
	/// Vysledok aktualizacie
	/// </summary>
	public enum SerializationUpdateStatus
	{
		/// <summary>
		/// Values start at 1, so a default 0 matches no member.
		/// </summary>
		NoChanges = 1, 
		Updated = 2
	}
}
