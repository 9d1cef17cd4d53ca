using System;

namespace Ixneren.Tools.Sys.VATCheckOnline
{
	/// <summary>
	/// V2ber error k exception
	/// </summary>
	public enum CheckVATExceptionType
	{
		/// <summary>
		/// None is first, so it is the default value 0 of an unset field.
		/// </summary>
		None,
		FormatException
	}
}
