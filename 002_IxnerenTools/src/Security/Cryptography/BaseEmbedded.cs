/*
 * Shared base for the cryptography helpers that funnels every caught exception through ThrowEx,
 * which writes it to the trace and then rethrows it, so a call to ThrowEx always ends in a throw.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using static Ixneren.Tools.TraceS;

namespace Ixneren.Tools.Security.Cryptography {
	public abstract class BaseEmbedded {
		/// <summary>
		/// Napísanie výnimky a hodenie výnimky
		/// </summary>
		internal static void ThrowEx(Exception ex) {
			ThrowEx(ex, true);
		}


		public bool ThrowExIfNotWrite {
			get { return throwExIfNotWrite; }
			set { throwExIfNotWrite = value; }
		}
		/// <summary>
		/// Ak true hodi pri chybe odchyteny Exception
		/// </summary>
		bool throwExIfNotWrite = true;

		public const string MesssageTag = "|**| ";
		private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.ffffff: ";

		/// <summary>
		/// Napísanie výnimky a hodenie výnimky
		/// </summary>
		internal static void ThrowEx(Exception ex, bool throwEx) {
			//Odchyti akykolvek exception a vrati ho na vstup
			if (ex != null) {
				// When the message holds the tag at least twice, only the text between the first
				// two tags is kept in a new exception wrapping the original; e.g. "A |**| disk
				// full |**| B" becomes "disk full " with its trailing space.
				if (!(ex.Message.IndexOf(MesssageTag) < 0) && ex.Message.IndexOf(MesssageTag, ex.Message.IndexOf(MesssageTag) + MesssageTag.Length) >= 0) {
					ex = new Exception(ex.Message.Substring(ex.Message.IndexOf(MesssageTag) + MesssageTag.Length,
							ex.Message.IndexOf(MesssageTag, ex.Message.IndexOf(MesssageTag) + MesssageTag.Length) - ex.Message.IndexOf(MesssageTag) - MesssageTag.Length), ex);
				}
			}
			// A failure while tracing is swallowed so that the caller still receives the
			// exception.
			try {
				WriteEx(ex);
			}
			catch (Exception) {
			}
			throw ex;
		}

		/// <summary>
		/// Zapíše Exception do trace
		/// </summary>
		public static void WriteEx(Exception ex) {
			TraceS.Trace.TraceData(TraceEventType.Error, 0, ex);
		}
	}
}
