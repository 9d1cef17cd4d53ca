/*
 * Holds the state of one nested progress range. It keeps a name, a maximum with a flag telling
 * whether the maximum was set, and start and end values stored multiplied by a segment factor and
 * divided back when read.
 */
using System;

namespace Ixneren.Tools.Windows.Forms
{
    class InnerProgressValue
    {

        private int maximum;
        private string name;
        private bool maximumWasSetted = false;
        /// <summary>
        /// Scale factor applied to startNo and endNo; the default of one leaves them unscaled.
        /// </summary>
        private decimal segment = decimal.One;

        private int startNo = 0;
        private int endNo = 100;

        public InnerProgressValue()
        {
        }

        public InnerProgressValue(int startNo, int endNo, decimal segment, string name)
        {
            // Segment is assigned first because the StartNo and EndNo setters multiply by it.
            this.segment = segment;
            this.StartNo = startNo;
            this.EndNo = endNo;
            // Equal start and end values only log a warning; construction still continues.
            if (this.StartNo == this.EndNo) InnerProgressForm.TraceS.TraceWarning("Pozor, logicka začiatočná hodnota (" + StartNo + ") vnoreneho progressu je rovnaka ako koncova hodnota.");
            Name = name;
        }

        public bool MaximumWasSetted
        {
            get
            {
                return maximumWasSetted;
            }
            set
            {
                maximumWasSetted = value;
            }
        }

        public decimal Segment
        {
            get
            {
                return segment;
            }
            set
            {
                segment = value;
            }
        }

        public int StartNo
        {
            get
            {
                // Divides the stored value by segment and rounds to a whole number, so with
                // segment 2 a stored 14 reads as 7; a zero segment makes this division throw.
                return (int)Math.Round((decimal)startNo / segment, 0);
            }
            set
            {
                // Multiplies by segment and truncates toward zero, so 7 with segment 2 is stored
                // as 14.
                startNo = (int)((decimal)value * segment);
            }
        }

        public int EndNo
        {
            get
            {
                // Reads endNo back the same way as StartNo, dividing by segment and rounding.
                return (int)Math.Round((decimal)endNo / segment, 0);
            }
            set
            {
                endNo = (int)((decimal)value * segment);
            }
        }

        public int Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

    }
}
