/*
 * Holds one serial number with an optional error text, read from XML as an SN element or from a
 * 64-character fixed field by SetSN, and converted to a BarcObjectModel ISerialNumber by
 * ConvertToModel.
 */
using System;
using System.Xml.Serialization;

namespace ALVEVIA
{
     //
     //<SN>
     //	<SNo>NC1EB0C10000008</SNo>
     //	<Error>Doklad je len na vyúčtovanie</Error>
     //</SN>
     //
    [XmlRoot("SN")]
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class SN
    {
        private string serialNo;
        [XmlElement("SNo")]
        public string SerialNo
        {
            get { return this.serialNo; }
            set { this.serialNo = value; }
        }
        private string error;
        public string Error
        {
            get { return this.error; }
            set { this.error = value; }
        }
        public static BarcObjectModel.ISerialNumber ConvertToModel(SN sn, BarcObjectModel.IObjectCreator oc)
        {
            if (sn == null) return null;
            BarcObjectModel.ISerialNumber bomSN = oc.CreateSerialNumber();
            bomSN.SerialNo = sn.SerialNo;
            // Unlike Document and Record, an error object is always created here, even when Error
            // is null or empty.
            bomSN.ErrorObject = oc.CreateError();
            bomSN.ErrorObject.Text = sn.Error;

            return bomSN;
        }

        public void SetSN(string answer)
        {
            // Any length other than 64, including empty, sets Error and leaves SerialNo unchanged.
            if (answer.Length != 64)
                Error = string.Format("Prijatý záznam dokladu mal inú dĺžku ako sa očakávalo.");
            else
            {
                this.SerialNo = answer.Trim();
            }
        }
    }
}
