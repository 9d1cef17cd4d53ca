/*
 * Failure reasons for serialization updates, numbered from one.
 */
namespace Ixneren.Tools.Xml.Serialization
{
	public enum SerializationUpdateError
	{
		UpdateFailed = 1,
		NewestVersion = 2,
		UnupdateVersion = 3
	}
}
