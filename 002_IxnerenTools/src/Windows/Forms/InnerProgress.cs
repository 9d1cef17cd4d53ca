/*
 * Tracks nested progress ranges and maps each level's local step numbers onto one absolute scale
 * from 0 to 1,000,000, and drives a progress form shown on its own thread. A nested level is added
 * with its parent's scale. SetMaxValue then splits that level's span into steps and sets the scale
 * and offset that GetValue uses, and RemoveLast restores the parent's scale. The expected order is
 * Add, SetMaxValue, any number of GetValue calls, then RemoveLast. InnerProgress shows one static
 * form modally on a new thread, and a static flag set through the RequestClose event lets worker
 * code stop by calling CheckReguestToCloseAndThrowException.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;

namespace Ixneren.Tools.Windows.Forms
{
    /// <summary>
    /// Trieda na vnoreny exe s vnorenymi informacnymi progress-barmi.
    /// </summary>
    class InnerProgressValueCollection : List<InnerProgressValue>
    {
        /// <summary>
        /// Upper end of the absolute scale. The base level spans 0 to this value, and while
        /// MaxValue still equals it, no maximum has been applied yet.
        /// </summary>
        internal const int MaximumProgressValue = 1000000;

        /// <summary>
        /// While true, Add, RemoveLast and SetMaxValue only trace a warning and change no levels,
        /// scale or offset.
        /// </summary>
        private bool locked = false;
        /// <summary>
        /// Absolute offset of the current innermost level, added by GetValue to every scaled step.
        /// </summary>
        private int startInnerNo = 0;
        private int maxValue = MaximumProgressValue;
        /// <summary>
        /// Absolute units per step of the current innermost level; starting at 1 makes the base
        /// level's StartNo and EndNo absolute values.
        /// </summary>
        private decimal segment = 1;

        public InnerProgressValueCollection(string sourceTest)
        {
            InnerProgressForm.TraceS.TraceInformation("Init progress collection from {0}", sourceTest);
            // The base level covers the whole absolute scale with scale 1.
            this.Add(new InnerProgressValue(0, MaximumProgressValue, segment, "Základný priebeh"));
		}

		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}
		public decimal Segment
        {
            get { return segment; }
            set { segment = value; }
        }
        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                InnerProgressForm.TraceS.TraceInformation("Set Max value to: {0},segment {1}, startInerNo{2}, countIners {3}", value, Segment, StartInnerNo,this.Count);
                maxValue = value;
            }
        }
        public int StartInnerNo
        {
            get { return startInnerNo; }
            set { startInnerNo = value; }
        }
        /// <summary>
        /// StartNo and EndNo are given in steps of the current innermost level, that is, the
        /// parent's steps after its SetMaxValue.
        /// </summary>
        public void Add(int startNo, int endNo, string name)
        {
            this.Add(new InnerProgressValue(startNo, endNo, segment, name));
        }
        /// <summary>
        /// Declared with new, so the lock check and segment stamping run only when called through
        /// this type; a List&lt;InnerProgressValue&gt; reference reaches base Add directly.
        /// </summary>
        new public void Add(InnerProgressValue innerProgressValue)
        {
            if(locked)
            {
                InnerProgressForm.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Call add inner progress, but it is locked.");
            }
            else
            {
                // Stamps the parent's scale onto the new level, because GetStartInnerNo and
                // SetMaxValue read its StartNo and EndNo in those units.
                innerProgressValue.Segment = segment;
                base.Add(innerProgressValue);
            }
        }
        public void RemoveLast()
        {
            if (locked)
            {
                InnerProgressForm.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Call remove last inner progress, but it is locked.");
            }
            else
            {

                // Needs at least two levels; with only the base level, this[Count - 2] throws
                // ArgumentOutOfRangeException.
                InnerProgressValue innerProgress = this[this.Count - 1];
                InnerProgressValue innerProgress2 = this[this.Count - 2];

                this.Remove(innerProgress);

                // Restores the parent's scale, which the removed level was added with, so that
                // GetValue maps into the parent's range again.
                segment = innerProgress.Segment;
                this.StartInnerNo = GetStartInnerNo();
            }
        }

        /// <summary>
        /// Sums each level's StartNo scaled by its Segment, the parent's scale that the level was
        /// added with, to rebuild the absolute offset. The result is truncated to int.
        /// </summary>
        private int GetStartInnerNo()
        {
            decimal start = 0;
            foreach(InnerProgressValue innerProgress in this)
            {
                // Example: base StartNo 0 with Segment 1, plus a level with StartNo 20 added under
                // segment 10000, gives 0 + 200000 = 200000.
                start += (decimal)innerProgress.StartNo * innerProgress.Segment;
            }

            return (int)start;
        }
        /// <summary>
        /// Applies to the innermost level. Exceptions inside are traced and swallowed, so a failed
        /// call leaves segment and StartInnerNo unchanged.
        /// </summary>
        public void SetMaxValue(int max)
        {
            SetMaxValue(max, this[this.Count - 1]);
        }
        private void SetMaxValue(int max, InnerProgressValue innerProgressValue)
        {
            try
            {
                // Set before the check and the lock test, so the flag stays set even when the call
                // then stops.
                innerProgressValue.MaximumWasSetted = true;

                //1 Check
                foreach (InnerProgressValue inner in this)
                {
                    // Any level still without a maximum aborts the whole call through the catch
                    // below.
                    if (!inner.MaximumWasSetted)
                    {
                        throw new Exception(String.Format("Vnorený progress bar '{0}' nemá nastavenú maximálnu hodnotu.", inner.Name));
                    }
                }
                if(locked)
                {
                    InnerProgressForm.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Call set max value inner progress, but it is locked.");
                    return;
                }
                //2 Replace
                if (max == 0)
                {
                    throw new Exception("Nepovolené nastavenie maximálnej hodnoty progress-baru na nulu. Počet vnorení: " + this.Count); ;
                }
                // The absolute start is rebuilt from each level's StartNo in parent units, so a
                // second maximum for the same level does not add its start again.
                this.StartInnerNo = GetStartInnerNo();

                if (innerProgressValue.EndNo == innerProgressValue.StartNo)
                {
                    InnerProgressForm.TraceS.TraceWarning("Pridaný novy vnorený progress, má rovnakú hodnotu logického začiatku a konca. Hodnota: " + innerProgressValue.EndNo);
                }

                // The new level's logical span, already scaled by the parent's segment, is split
                // into max steps. Example: parent segment 1, StartNo 200000, EndNo 400000, max 50
                // gives segment 4000, so sub-step 10 maps to 40000 plus the offset.
                // The level keeps the parent's segment that its StartNo and EndNo are stored in.
                segment = ((decimal)(innerProgressValue.EndNo - innerProgressValue.StartNo) * innerProgressValue.Segment) / (decimal)max;

                innerProgressValue.Maximum = max;
                // Only the first successful call changes MaxValue away from MaximumProgressValue,
                // so later nested maxima leave it as it is.
                this.MaxValue = (MaxValue == MaximumProgressValue) ? max : this.MaxValue;
            }
            catch (Exception sx)
            {
                InnerProgressForm.TraceS.TraceError(DateTime.Now.ToString()+": {0}",sx);                
            }
        }

        /// <summary>
        /// Example: base maximum 100 gives segment 10000, so GetValue(20) is 200000. Add(20, 40)
        /// followed by SetMaxValue(50) gives offset 200000 and segment 20 * 10000 / 50 = 4000, so
        /// GetValue(10) is 240000. The result is truncated to int.
        /// </summary>
        public int GetValue(int i)
        {
            return (int)(i * segment + StartInnerNo);
        }
    }

    [Obsolete("Tato trieda je zastarala. Novsia je InnerProgress2, ktora zaroven meni sposob ovadania. Uz sa progres neobvlada cez formular, ale priamo cez InnerProgress2 instanciu.")]
    public class InnerProgress
    {
        /// <summary>lokalne vlakno na zobrazovanie progres-baru</summary>
        Thread thr;
        /// <summary>
        /// One form shared by all instances; StopProgress closes it and replaces it with a fresh
        /// one for the next run.
        /// </summary>
        internal static InnerProgressForm frmProgress = new InnerProgressForm();
        internal Thread ProgressThread
        {
            get { return thr; }
            set { thr = value; }
        }
        
        /// <summary>globalne volany form z progressbar-om</summary>
        [Obsolete("Tato trieda a vsetky jej vlasnosti su zastarale. Novsia je InnerProgressForm2, ktora zaroven meni sposob ovadania. Uz sa progres neobvlada cez formular, ale priamo cez InnerProgress2 instanciu.")]
        static public InnerProgressForm ProgressForm
        {
            get { return frmProgress; }
            set { frmProgress = value; }
        }

        /// <summary>globalny request (od dola nahor), ci je forma zamietnuta</summary>
        private static bool progressRequestToClose = false;
        
        private bool requestCloseByLoad = false;
        public bool RequestCloseByLoad
        {
            get { return requestCloseByLoad; }
            set { requestCloseByLoad = value; }
        }
        /// <summary>
        /// This instance's own collection, separate from the collection that StopProgress checks on
        /// the shared form.
        /// </summary>
        private InnerProgressValueCollection innerProgressValueCollection = new InnerProgressValueCollection("InnerProgress - init property");
        internal InnerProgressValueCollection InnerProgressValueCollection
        {
            get { return innerProgressValueCollection; }
            set { innerProgressValueCollection = value; }
        }

        /// <summary>
        /// globalny request (od dola nahor), ci je forma zamietnuta
        /// </summary>    
        public static bool ProgressRequestToClose
        {
            get { return InnerProgress.progressRequestToClose; }
            set { InnerProgress.progressRequestToClose = value; }
        }

        public void StartProgress()
        {
            StartProgress(true);
        }
        /// <summary>
        /// activateForm goes into the static InnerProgressForm.ActivateForm, which ShowProgressForm
        /// reads on the new thread.
        /// </summary>
        public void StartProgress(bool activateForm)
        {
            try
            {
                if (frmProgress.IsAlive && frmProgress.IsShowed)
                {
                    InnerProgressForm.TraceS.TraceWarning(DateTime.Now.ToShortTimeString() + " Vlakno sa pokusilo zobrazit progres, ktory uz bol zobrazeny.");
                    return;
                }
                InnerProgressForm.RequestCloseByLoad = false;
                InnerProgressForm.ActivateForm = activateForm;
                thr = new Thread(new ThreadStart(this.ShowProgressForm)); // context switch
                thr.Start();
                int i = 0;
                // Polls every 100 ms. After the seventh sleep, about 700 ms, it traces a warning
                // and returns without the form, leaving the started thread running.
                while (!frmProgress.IsAlive)
                {
                    i++;
                    Thread.Sleep(100);
                    if (i > 6)
                    {
                        InnerProgressForm.TraceS.TraceWarning(DateTime.Now.ToShortTimeString() + " Cakanie na vytvorenie formulara progressbar-u neuspesne.");
                        break;
                    }
                }
            }
            catch (Exception sx)
            {
                InnerProgressForm.TraceS.TraceError(DateTime.Now.ToString()+": {0}",sx);
            }
        }

        public void StopProgress()
        {
            StopProgress(false);
        }

        public void StopProgress(bool abortThread)
        {
            try
            {
                // A nested level still open on the shared form's collection blocks stopping, and
                // the call only warns with that level's name.
                if (frmProgress.InnerProgressValueCollection.Count > 1)
                {
                    InnerProgressForm.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Cannot stop inner progress - It is in inner progress '" + frmProgress.InnerProgressValueCollection[frmProgress.InnerProgressValueCollection.Count - 1].Name + "'.");
                    return;
                }
                frmProgress.Close();
                // Removes the handler that ShowProgressForm added for this instance.
                RequestClose -= new EventHandler(Progress_RequestClose);

                if (abortThread)
                {
                    thr.Abort();
                }
                // A fresh form and a cleared close flag let the next StartProgress begin clean.
                frmProgress = new InnerProgressForm();
                ProgressRequestToClose = false;
            }
            catch (Exception sx)
            {
                InnerProgressForm.TraceS.TraceError(DateTime.Now.ToString()+": {0}",sx);
            }
        }

        /// <summary>
        /// vytvarnie progressbar-u
        /// Stane sa, ze sa pocas spustenia formu do pamati v podstate vola interfejs dis. okna
        /// z okna, ktore zavolalo progres. Preto sa musi vlakno uspac, aby formular progacu 
        /// sa stihal prebrat  z potencialnych message zo starsieho okna. Inak hrozi havaria.
        /// </summary>
        private void ShowProgressForm()
        {
            try
            {
                // This instance handler is added on every show and removed by StopProgress.
                RequestClose += new EventHandler(Progress_RequestClose);
                // A form disposed in an earlier run is replaced before it is shown.
                if (frmProgress.IsDisposed)
                    frmProgress = new InnerProgressForm();
                if (BeforeShowProgress != null)
                    BeforeShowProgress(null, EventArgs.Empty);
                if (InnerProgressForm.ActivateForm)
                {
                    // ShowDialog blocks this thread in the form's message loop until the form is
                    // closed, for example by StopProgress.
                    frmProgress.ShowDialog();
                }
                else
                {
                    frmProgress.ShowDialog();
                }                
            }
            catch (Exception sx)
            {
                InnerProgressForm.TraceS.TraceError(DateTime.Now.ToString()+": {0}",sx);
            }
        }

        /// <summary>
        /// Turns any RequestClose notification into the static flag that workers poll.
        /// </summary>
        private void Progress_RequestClose(object sender,EventArgs e)
        {
            InnerProgress.ProgressRequestToClose = true;            
        }

        public static event EventHandler RequestClose;
        /// <summary>
        /// Raises the static event, so every subscribed instance's handler sets
        /// ProgressRequestToClose.
        /// </summary>
        internal static void ReguestCloseBarc()
        {
            RequestClose(null,null);
        }

        /// <summary>
        /// Worker code calls this between steps. After a close request it throws
        /// ProgressCloseException on each call until StopProgress clears the flag.
        /// </summary>
        public static void CheckReguestToCloseAndThrowException()
        {
            if (InnerProgress.ProgressRequestToClose)
            {
                throw new ProgressCloseException("Prerušenie užívateľom.");
            }
        }
        /// <summary>
        /// Raised on the progress thread with a null sender, just before the dialog is shown.
        /// </summary>
        public event System.EventHandler BeforeShowProgress;
    }
}
