/*
 * An exception that carries a SerializationUpdateError code, which Deserialize sets on
 * version-update failures, and builds its Message from that code.
 */
using System;

namespace Ixneren.Tools.Xml.Serialization
{
    public class SerializationUpdateException : Exception
    {
        private SerializationUpdateError serializationUpdateError;

        /// <summary>
        /// Calls the parameterless base constructor, so the text callers see comes only from the
        /// Message override.
        /// </summary>
        public SerializationUpdateException(SerializationUpdateError error)
            : base()
        {
            serializationUpdateError = error;
        }

        public SerializationUpdateError SerializationUpdateError
        {
            get { return serializationUpdateError; }
            set { serializationUpdateError = value; }
        }

        /// <summary>
        /// Each code maps to fixed text, and UpdateFailed and any unlisted value give the same
        /// message. Changing the property later changes the message read afterwards.
        /// </summary>
        public override string Message
        {
            get
            {
                switch (serializationUpdateError)
                {
                    case SerializationUpdateError.UpdateFailed:
                        return "Aktualizácia serializovanej triedy nebola úspešná.";
                    case SerializationUpdateError.NewestVersion:
                        return "Prilis vysoka verzia objektu - vyžšia, ako požadovaná.";
                    case SerializationUpdateError.UnupdateVersion:
                        return "Verzia objektu nie je aktualizovateľná (nemá nadefinované pravidlá na aktualizáciu).";
                    default:
                        return "Aktualizácia serializovanej triedy nebola úspešná.";
                }
            }
        }
    }
}
