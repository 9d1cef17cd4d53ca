/*
 * Runs a progress indicator with an optional progress form and a set of change events. The form is
 * shown modally on its own thread, started by StartProgress and closed by StopProgress. Nested
 * sub-ranges live in an InnerProgressValueCollection, which maps raw values into the overall bar
 * and can be locked to ignore updates. Every setter updates its field, raises its event and, when
 * ShowProgressForm is true, pushes the new state to the form. Events either run on the caller's
 * thread or go through a queue that a single worker thread drains, merging repeated updates of the
 * same kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;


namespace Ixneren.Tools.Windows.Forms
{
	/// <summary>
	/// Most public operations catch their exceptions and write them to InnerProgressForm2.TraceS
	/// instead of throwing. CheckReguestToCloseAndThrowException is the one member meant to throw.
	/// </summary>
	public class InnerProgress2
	{
		#region Data

		/// <summary>
		/// Shared default instance reached through the static Progress property. Other instances
		/// are made with GetNewProgress.
		/// </summary>
		private static InnerProgress2 progress = new InnerProgress2();
		private Thread thr;
		private bool progressRequestToClose;
		/// <summary>
		/// Worker thread that drains the event queue. It is null while no worker runs and is read
		/// and written under thr2Lock.
		/// </summary>
		public Thread thr2;
		private readonly object thr2Lock = new object();

		#endregion

		/// <summary>
		/// The constructor is internal, so code outside the assembly gets instances only through
		/// Progress or GetNewProgress.
		/// </summary>
		internal InnerProgress2()
		{
		}
		/// <summary>
		/// Returns a separate instance with its own form, queue and collection. It does not affect
		/// the static Progress instance.
		/// </summary>
		public InnerProgress2 GetNewProgress()
		{
			return new InnerProgress2();
		}

		#region Starting

		public static InnerProgress2 Progress
		{
			get { return progress; }
			set { progress = value; }
		}

		internal Thread ProgressThread
		{
			get { return thr; }
			set { thr = value; }
		}

		public InnerProgressForm2 ProgressForm
		{
			get { return frmProgress; }
			set { frmProgress = value; }
		}

		/// <summary>
		/// FormLocation is applied only when FormStartPosition is Manual. With the default
		/// CenterScreen it is ignored.
		/// </summary>
		private System.Drawing.Point formLocation = new Point(359, 122);
		private System.Windows.Forms.FormStartPosition formStartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		public System.Drawing.Point FormLocation
		{
			get { return formLocation; }
			set { formLocation = value; }
		}
		public System.Windows.Forms.FormStartPosition FormStartPosition
		{
			get { return formStartPosition; }
			set { formStartPosition = value; }
		}
		public bool ProgressRequestToClose
		{
			get { return progressRequestToClose; }
			set { progressRequestToClose = value; }
		}

		/// <summary>
		/// Gates every push of state to frmProgress in the setters below. StartProgress overwrites
		/// it on each call.
		/// </summary>
		private bool showProgressForm = true;
		public bool ShowProgressForm
		{
			get { return showProgressForm; }
			set { showProgressForm = value; }
		}

		public void StartProgress()
		{
			StartProgress(true);
		}

		public void StartProgress(bool activateForm)
		{
			StartProgress(activateForm, true);
		}
		/// <summary>
		/// Prepares the form, starts the form thread, waits briefly for the form to appear, and
		/// then raises StartProgressEvent.
		/// </summary>
		public void StartProgress(bool activateForm, bool showProgressForm)
		{
			try
			{

				// Each start gets a new, empty queue of pending events.
				ProgressThreadDataQueue = new ConcurrentQueue<ProgressThreadData>();
				ShowProgressForm = showProgressForm;
				// If the form is already alive and shown, the method returns here, so no second
				// form thread starts and StartProgressEvent is not raised.
				if (ShowProgressForm)
					if (frmProgress.IsAlive && frmProgress.IsShowed)
					{
						InnerProgressForm2.TraceS.TraceWarning(DateTime.Now.ToShortTimeString() + " Vlakno sa pokusilo zobrazit progres, ktory uz bol zobrazeny.");
						return;
					}
				frmProgress.RequestCloseByLoad = false;
				frmProgress.ActivateForm = activateForm;
				// The thread is started even when showProgressForm is false. In that case it only
				// raises BeforeShowProgress.
				thr = new Thread(new ThreadStart(this.ShowProgressFormThr));
				thr.Start();
				if (ShowProgressForm)
				{
					// The loop polls up to 7 times at 100 ms, about 0.7 s, for the form thread to
					// show the form. After that it only logs a warning and carries on.
					int i = 0;
					while (!frmProgress.IsShowed)
					{
						i++;
						System.Threading.Thread.Sleep(100);
						if (i > 6)
						{
							InnerProgressForm2.TraceS.TraceWarning(DateTime.Now.ToShortTimeString() + " Cakanie na vytvorenie formulara progressbar-u neuspesne.");
							break;
						}
					}
				}
				// StartProgressEvent is raised only after the wait loop, whether the form appeared
				// or the loop timed out.
				this.OnStartProgress(new StartProgressEventArgs() { InnerProgress=this});
				
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
			finally
			{

			}
		}
		public class StartProgressEventArgs	
		{
			public InnerProgress2 InnerProgress{ get; set; }
		}
		/// <summary>
		/// Every On* method follows the same pattern. Without subscribers nothing happens.
		/// Otherwise the args are queued for the worker thread, or the handler is called directly
		/// when RunEventsInSameThread is true.
		/// </summary>
		public void OnStartProgress(StartProgressEventArgs e)
		{

			if (StartProgressEvent != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { StartProgressEventArgs = e });
					RunProgressThreadEvent();
				}
				else StartProgressEvent(this, e);
		}
		public event StartProgressHandler StartProgressEvent;

		public delegate void StartProgressHandler(object sender, StartProgressEventArgs e);


		public class StopProgressEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public void OnStopProgress(StopProgressEventArgs e)
		{


			if (StopProgressEvent != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { StopProgressEventArgs = e });
					RunProgressThreadEvent();
				}
				else StopProgressEvent(this, e);
		}
		public event StopProgressHandler StopProgressEvent;

		public delegate void StopProgressHandler(object sender, StopProgressEventArgs e);



		public void StopProgress()
		{
			StopProgress(false);
		}
		/// <summary>
		/// Closes the form, optionally aborts the form thread, and prepares a fresh form for the
		/// next StartProgress.
		/// </summary>
		public void StopProgress(bool abortThread)
		{
			try
			{

				// More than one entry in the collection means a nested range is still open. The
				// stop is refused and the name of the newest entry is logged.
				if (this.InnerProgressValueCollection.Count > 1)
				{
					InnerProgressForm2.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Cannot stop inner progress - It is in inner progress '" + this.InnerProgressValueCollection[this.InnerProgressValueCollection.Count - 1].Name + "'.");
					return;
				}
				if (ShowProgressForm)
					frmProgress.Close();
				// With abortThread false, the form thread is expected to end on its own once
				// ShowDialog returns after Close.
				if (abortThread)
					thr.Abort();
				// A new form replaces the closed one, so the next StartProgress works on an
				// undisposed form.
				if (ShowProgressForm)
					frmProgress = new InnerProgressForm2();
				ProgressRequestToClose = false;
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
			finally
			{
				// The finally block runs even after the early return above, so StopProgressEvent
				// fires whether or not the stop was carried out.
				this.OnStopProgress(new StopProgressEventArgs() { InnerProgress = this });

			}
		}

		/// <summary>
		/// Body of the form thread. ShowDialog blocks here until the form closes, so the thread
		/// lives exactly as long as the form is shown.
		/// </summary>
		private void ShowProgressFormThr()
		{
			try
			{
				// Covers a form that was disposed without StopProgress creating its replacement.
				if (ShowProgressForm)
					if (frmProgress.IsDisposed)
						frmProgress = new InnerProgressForm2();

				// BeforeShowProgress runs on the form thread, with a null sender, before the form
				// is positioned and shown.
				if (BeforeShowProgress != null)
					BeforeShowProgress(null, EventArgs.Empty);
				if (ShowProgressForm)
				{
					frmProgress.StartPosition = this.FormStartPosition;
					if (this.FormStartPosition == System.Windows.Forms.FormStartPosition.Manual)
						frmProgress.Location = this.FormLocation;
					if (frmProgress.ActivateForm)
					{
						frmProgress.ShowDialog();
					}
					else
					{
						frmProgress.ShowDialog();
					}
				}
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}

		/// <summary>
		/// Gives the ReadRequestToClose handler a chance to set ProgressRequestToClose, then throws
		/// ProgressCloseException if it is set.
		/// </summary>
		public void CheckReguestToCloseAndThrowException()
		{
			OnReadRequestToClose(new ReadRequestToCloseEventArgs() { InnerProgress = this });
			// When the handler runs synchronously, this check sees its fresh answer. When it is
			// queued, the check sees the value stored by an earlier worker run.
			if (ProgressRequestToClose)
				throw new ProgressCloseException("Prerušenie užívateľom.");
		}
		public event EventHandler BeforeShowProgress;

		internal InnerProgressForm2 frmProgress = new InnerProgressForm2();
		#endregion

		#region Properties

		private bool requestCloseByLoad = false;
		internal bool RequestCloseByLoad
		{
			get { return requestCloseByLoad; }
			set { requestCloseByLoad = value; }
		}
		/// <summary>
		/// Stack of nested ranges used by ProgressValue and ProgressMaximum to map values.
		/// ProgressReset replaces it.
		/// </summary>
		private InnerProgressValueCollection innerProgressValueCollection = new InnerProgressValueCollection("InnerProgress2 - init property");
		internal InnerProgressValueCollection InnerProgressValueCollection
		{
			get { return innerProgressValueCollection; }
			set { innerProgressValueCollection = value; }
		}
		/// <summary>
		/// Pushes a nested range from startNo to endNo. Later values and maxima are interpreted
		/// inside it until InnerProgressStop pops it.
		/// </summary>
		public void InnerProgressStart(int startNo, int endNo, string name)
		{
			try
			{
				InnerProgressForm2.TraceS.TraceInformation("BeforeInnerProgressStart:  IPVC:{0},startNo:{1},endNo:{2},name:{3}, IPVCMax:{4}",
					new object[] { this.InnerProgressValueCollection.Count, startNo, endNo, name, this.InnerProgressValueCollection.MaxValue });
				this.InnerProgressValueCollection.Add(startNo, endNo, name);
				InnerProgressForm2.TraceS.TraceInformation("AfterInnerProgressStart:  IPVC:{0},startNo:{1},endNo:{2},name:{3}, IPVCMax:{4}",
					new object[] { this.InnerProgressValueCollection.Count, startNo, endNo, name, this.InnerProgressValueCollection.MaxValue });
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		/// <summary>
		/// Pops the newest nested range, returning mapping to the enclosing one. Any failure is
		/// only logged.
		/// </summary>
		public void InnerProgressStop()
		{
			try
			{
				InnerProgressForm2.TraceS.TraceInformation("BeforeInnerProgressStop, IPVC: {0},IPVCMax:{1}:",
					new object[] { this.InnerProgressValueCollection.Count, this.InnerProgressValueCollection.MaxValue });
				this.InnerProgressValueCollection.RemoveLast();
				InnerProgressForm2.TraceS.TraceInformation("AfterInnerProgressStop, IPVC: {0},IPVCMax:{1}:",
					new object[] { this.InnerProgressValueCollection.Count, this.InnerProgressValueCollection.MaxValue });
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		/// <summary>
		/// While the collection is locked, the ProgressMaximum, ProgressValue and ProgressText
		/// setters log a warning and return without changing state or raising events.
		/// </summary>
		public void InnerProgressLock()
		{
			try
			{
				this.InnerProgressValueCollection.Locked = true;
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		public void InnerProgressUnlock()
		{
			try
			{
				this.InnerProgressValueCollection.Locked = false;
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		public bool InnerProgressLocked
		{
			get
			{
				try
				{
					return this.InnerProgressValueCollection.Locked;
				}
				catch (Exception e)
				{
					InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
				}
				return false;
			}
			set
			{
				try
				{
					this.InnerProgressValueCollection.Locked = value;
				}
				catch (Exception e)
				{
					InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
				}
			}
		}
		private int progressMaximum = 100;
		/// <summary>
		/// The setter stores the collection's MaximumProgressValue, read before SetMaxValue(value)
		/// is applied. The stored maximum and the one sent to the form therefore come from the
		/// collection, not directly from value.
		/// </summary>
		public int ProgressMaximum
		{
			get { return progressMaximum; }
			set
			{
				try
				{
					if (this.InnerProgressValueCollection != null)
					{
						// A locked collection makes the setter return before OnMaximumChanged, so
						// listeners and the form see no change.
						if (this.InnerProgressValueCollection.Locked)
						{
							InnerProgressForm2.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Set inner progress maximum to " + value + ", but it is locked.");
							return;
						}
						InnerProgressForm2.TraceS.TraceInformation("BeforeSetProgressMaximum, IPVC: {0}, max:{1},IPVCMax:{2}", new object[] { this.InnerProgressValueCollection.Count, value, this.InnerProgressValueCollection.MaxValue });
						progressMaximum = InnerProgressValueCollection.MaximumProgressValue;
						this.InnerProgressValueCollection.SetMaxValue(value);
						InnerProgressForm2.TraceS.TraceInformation("AfterSetProgressMaximum, IPVC: {0}, max:{1},IPVCMax:{2}", new object[] { this.InnerProgressValueCollection.Count, value, this.InnerProgressValueCollection.MaxValue });
					}
					else
						progressMaximum = value;
					// The null-collection branch is taken during ProgressReset. There value goes
					// straight into progressMaximum before the event is raised.
					this.OnMaximumChanged(new MaximumChangedEventArgs() { InnerProgress = this });
					if (ShowProgressForm)
						frmProgress.ProgressMaximum = progressMaximum;
				}
				catch (Exception e)
				{
					InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
				}
			}
		}
		public class MaximumChangedEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public delegate void MaximumChangedHandler(object sender, MaximumChangedEventArgs e);
		public void OnMaximumChanged(MaximumChangedEventArgs e)
		{

			if (MaximumChanged != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { MaximumChangedEventArgs = e });
					RunProgressThreadEvent();
				}
				else MaximumChanged(this, e);
		}
		public event MaximumChangedHandler MaximumChanged;

		private int progressValue = 0;
		/// <summary>
		/// The raw value is translated through the collection, so getters and the form see the
		/// mapped overall value rather than the caller's number.
		/// </summary>
		public int ProgressValue
		{
			get { return progressValue; }
			set
			{
				try
				{
					if (this.InnerProgressValueCollection != null)
					{
						InnerProgressForm2.TraceS.TraceInformation("BeforeProgressValue: IPVC:{0},i:{1},IPVCMax:{2}",
							new object[] { this.InnerProgressValueCollection.Count, value, this.InnerProgressValueCollection.MaxValue });
						if (this.InnerProgressValueCollection.Locked)
						{
							InnerProgressForm2.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Set inner progress value to " + value + ", but it is locked.");
							return;
						}
						// GetValue maps value within the current nested range. The form also
						// receives the collection so it can render that nesting.
						int val = this.InnerProgressValueCollection.GetValue(value);

						progressValue = val;
					}
					else
					{
						// With no collection, as during ProgressReset, the value is forced to 0
						// whatever was passed.
						progressValue = 0;
					}
					this.OnValueChanged(new ValueChangedEventArgs() { InnerProgress = this });
					if (ShowProgressForm)
						frmProgress.SetProgressValue(progressValue, this.InnerProgressValueCollection);
				}
				catch (Exception e)
				{
					InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
				}
			}
		}
		/// <summary>
		/// When true, every event runs synchronously on the thread that changed the state, and the
		/// queue and worker are bypassed.
		/// </summary>
		public bool RunEventsInSameThread { get; set; }
		/// <summary>
		/// Applies to ReadRequestToClose only. Either flag set makes that event synchronous.
		/// </summary>
		public bool RunReadRequestToCloseEventInSameThread { get; set; }
		
		public class ValueChangedEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public delegate void ValueChangedHandler(object sender, ValueChangedEventArgs e);
		public void OnValueChanged(ValueChangedEventArgs e)
		{

			if (ValueChanged != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { ValueChangedEventArgs = e });
					RunProgressThreadEvent();
				}
				else ValueChanged(this, e);
		}
		public event ValueChangedHandler ValueChanged;

		/// <summary>
		/// A new worker starts only when thr2 is null. Otherwise the running worker is expected to
		/// pick the item up in its loop; the check runs under the lock that the worker takes to end.
		/// </summary>
		public void RunProgressThreadEvent()
		{
			lock (thr2Lock)
			if (thr2 == null)
			{
				thr2 = new Thread(new ThreadStart(this.DoProgressThreadEvent));
				thr2.Start();
			}//else thr2 is busy, will be noticed in its loop
		}

		/// <summary>
		/// Created with the instance, so threads raising their first events share one queue; the
		/// property still never returns null.
		/// </summary>
		private ConcurrentQueue<ProgressThreadData> progressThreadDataQueue = new ConcurrentQueue<ProgressThreadData>();
		private ConcurrentQueue<ProgressThreadData> ProgressThreadDataQueue
		{
			get
			{
				if (this.progressThreadDataQueue == null)
					progressThreadDataQueue = new ConcurrentQueue<ProgressThreadData>();
				return progressThreadDataQueue;
			}
			set { progressThreadDataQueue = value; }
		}
		/// <summary>
		/// Identifies which args a queued item carries. None results when no args property is set.
		/// </summary>
		private enum ProgressThreadDataType
		{
			None, LogAdded, MaximumChanged, ProgressRefresh, TextChanged, ValueChanged, InfiniteChanged, StopProgress, StartProgress, ReadRequestToClose
		}
		private class ProgressThreadData
		{
			public LogAddedEventArgs LogAddedEventArgs { get; set; }
			public MaximumChangedEventArgs MaximumChangedEventArgs { get; set; }
			public ProgressRefreshEventArgs ProgressRefreshEventArgs { get; set; }
			public TextChangedEventArgs TextChangedEventArgs { get; set; }
			public ValueChangedEventArgs ValueChangedEventArgs { get; set; }
			public InfiniteChangedEventArgs InfiniteChangedEventArgs { get; set; }
			public StartProgressEventArgs StartProgressEventArgs { get; set; }
			public StopProgressEventArgs StopProgressEventArgs { get; set; }
			public ReadRequestToCloseEventArgs ReadRequestToCloseEventArgs { get; set; }

			/// <summary>
			/// The first non-null args, checked in this order, decides the type. Each On* method
			/// sets exactly one property, so each item maps to one type.
			/// </summary>
			public ProgressThreadDataType Type
			{
				get
				{
					return (this.LogAddedEventArgs != null ? ProgressThreadDataType.LogAdded :
					(this.MaximumChangedEventArgs != null ? ProgressThreadDataType.MaximumChanged :
					(this.ProgressRefreshEventArgs != null ? ProgressThreadDataType.ProgressRefresh :
					(this.TextChangedEventArgs != null ? ProgressThreadDataType.TextChanged :
					(this.ValueChangedEventArgs != null ? ProgressThreadDataType.ValueChanged :
					(this.InfiniteChangedEventArgs != null ? ProgressThreadDataType.InfiniteChanged :
					(this.StopProgressEventArgs != null?ProgressThreadDataType.StopProgress:
					(this.StartProgressEventArgs != null ? ProgressThreadDataType.StartProgress :
					(this.ReadRequestToCloseEventArgs != null ? ProgressThreadDataType.ReadRequestToClose : ProgressThreadDataType.None)))))))));
				}
			}


		}
		/// <summary>
		/// Worker loop that delivers queued events on thr2. It keeps running while items remain, so
		/// events raised during handlers are picked up by the same worker.
		/// </summary>
		public void DoProgressThreadEvent()
		{
			try
			{
				// Only these state-change kinds are merged, because just the latest one matters.
				// LogAdded, InfiniteChanged, Start, Stop and ReadRequestToClose items are each
				// delivered.
				List<ProgressThreadDataType> mergingTypes = new List<ProgressThreadDataType>() { ProgressThreadDataType.MaximumChanged, ProgressThreadDataType.ProgressRefresh, ProgressThreadDataType.TextChanged, ProgressThreadDataType.ValueChanged };//Číta to do poziadavku len posledne.
				while (this.ProgressThreadDataQueue.Count > 0)
				{
					try
					{
						this.ProgressThreadDataQueue.TryDequeue(out ProgressThreadData data);
						// Consecutive items of the same mergeable type collapse to the last one.
						// For example, queued ValueChanged, ValueChanged, ValueChanged,
						// TextChanged delivers one ValueChanged with the third args, then
						// TextChanged.
						while (true)
						{
							if (this.ProgressThreadDataQueue.Count == 0)
								break;
							if (this.ProgressThreadDataQueue.TryPeek(out ProgressThreadData next) && next.Type == data.Type && mergingTypes.Contains(data.Type))
								this.ProgressThreadDataQueue.TryDequeue(out data);
							else break;
						}
						switch (data.Type)
						{
							case ProgressThreadDataType.LogAdded:
								if (this.LogAdded != null)
									this.LogAdded(this, data.LogAddedEventArgs);
								break;
							case ProgressThreadDataType.MaximumChanged:
								if (this.MaximumChanged != null)
									this.MaximumChanged(this, data.MaximumChangedEventArgs);
								break;
							case ProgressThreadDataType.ProgressRefresh:
								if (this.ProgressRefresh != null)
									this.ProgressRefresh(this, data.ProgressRefreshEventArgs);
								break;
							case ProgressThreadDataType.TextChanged:
								if (this.TextChanged != null)
									this.TextChanged(this, data.TextChangedEventArgs);
								break;
							case ProgressThreadDataType.ValueChanged:
								if (this.ValueChanged != null)
									this.ValueChanged(this, data.ValueChangedEventArgs);
								break;
							case ProgressThreadDataType.InfiniteChanged:
								if (this.InfiniteChanged != null)
									this.InfiniteChanged(this, data.InfiniteChangedEventArgs);
								break;
							// The handler's bool answer is written into ProgressRequestToClose,
							// where CheckReguestToCloseAndThrowException reads it later.
							case ProgressThreadDataType.ReadRequestToClose :
								if (this.ReadRequestToClose != null)
									this.ProgressRequestToClose = this.ReadRequestToClose(this, data.ReadRequestToCloseEventArgs);
								break;
							case ProgressThreadDataType.StartProgress :
								if (this.StartProgressEvent != null)
									StartProgressEvent(this, data.StartProgressEventArgs);
								break;
							case ProgressThreadDataType.StopProgress :
								if (this.StopProgressEvent != null)
									StopProgressEvent(this, data.StopProgressEventArgs);
								break;

						}
					}
					catch (Exception e)
					{
						// This catch is per item, so a throwing handler is logged and the loop
						// goes on with the next queued event.
						InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
					}
				}
			}
			finally
			{
				// Clearing thr2 lets the next RunProgressThreadEvent start a fresh worker. An item
				// enqueued after the loop's last Count check found thr2 still set, so a new worker
				// is started for it here.
				lock (thr2Lock)
				{
					this.thr2 = null;
					if (this.ProgressThreadDataQueue.Count > 0)
						RunProgressThreadEvent();
				}
			}
		}

		/// <summary>
		/// Integer percent truncated toward zero. For example, value 25 with maximum 200 gives
		/// 0.125 × 100 = 12.5, returned as 12. A maximum of 0 yields 0 instead of dividing.
		/// </summary>
		public int ProgressValuePercent
		{
			get { return (ProgressMaximum == 0 ? 0 : (int)(((decimal)ProgressValue / (decimal)ProgressMaximum) * 100)); }
		}

		private string progressText;
		/// <summary>
		/// The null-conditional operators in the trace call let this setter run while ProgressReset
		/// has the collection set to null.
		/// </summary>
		public string ProgressText
		{
			get { return progressText; }
			set
			{
				try
				{
					InnerProgressForm2.TraceS.TraceInformation("ProgressText: {0}, IPVC:{1} IPVCMax:{2}", new object[] { value, this.InnerProgressValueCollection?.Count, this.InnerProgressValueCollection?.MaxValue });
					if (this.InnerProgressValueCollection != null)
					{
						if (this.InnerProgressValueCollection.Locked)
						{
							InnerProgressForm2.TraceS.TraceWarning(DateTime.Now.ToString("HH:mm:ss.ffffff ") + "Set inner progress text to '" + value + "', but it is locked.");
							return;
						}
					}
					progressText = value;
					this.OnTextChanged(new TextChangedEventArgs() { InnerProgress = this });
					if (ShowProgressForm)
						frmProgress.ProgressText = progressText;
				}
				catch (Exception e)
				{
					InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
				}
			}
		}
		public class TextChangedEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public delegate void TextChangedHandler(object sender, TextChangedEventArgs e);
		public void OnTextChanged(TextChangedEventArgs e)
		{
			if (TextChanged != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { TextChangedEventArgs = e });
					RunProgressThreadEvent();
				}
				else TextChanged(this, e);
		}
		public event TextChangedHandler TextChanged;

		/// <summary>
		/// Clears maximum, value and text, then starts a fresh collection and raises
		/// ProgressRefresh.
		/// </summary>
		public void ProgressReset()
		{
			try
			{
				// With the collection null, the setters below skip lock checks and mapping:
				// ProgressMaximum stores 0 directly and ProgressValue forces 0.
				this.InnerProgressValueCollection = null;
				ProgressMaximum = 0;
				ProgressValue = 0;
				ProgressText = "";
				this.InnerProgressValueCollection = new InnerProgressValueCollection("ProgressReset");

				this.OnProgressRefresh(new ProgressRefreshEventArgs() { InnerProgress = this });
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		public class ProgressRefreshEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public delegate void ProgressRefreshHandler(object sender, ProgressRefreshEventArgs e);
		public void OnProgressRefresh(ProgressRefreshEventArgs e)
		{
			if (ProgressRefresh != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { ProgressRefreshEventArgs = e });
					RunProgressThreadEvent();
				}
				else ProgressRefresh(this, e);

		}
		public event ProgressRefreshHandler ProgressRefresh;

		/// <summary>
		/// Sets the maximum first, so the following ProgressValue = 0 is mapped against the new
		/// maximum, then sets the text. Each setter still respects the collection lock on its own.
		/// </summary>
		public void ProgressSet(int maximum, string text)
		{
			try
			{
				InnerProgressForm2.TraceS.TraceInformation("WillProgressSet: IPVC:{0},maximum:{1},text:{2}, IPVCMax: {3}", new object[] { this.InnerProgressValueCollection.Count, maximum, text, this.InnerProgressValueCollection.MaxValue });
				ProgressMaximum = maximum;
				ProgressValue = 0;
				ProgressText = text;
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		private bool infiniteProgress = false;
		/// <summary>
		/// Has no try/catch and no lock check. It raises InfiniteChanged on every assignment, even
		/// if the value did not change.
		/// </summary>
		public bool InfiniteProgress
		{
			get { return infiniteProgress; }
			set
			{
				infiniteProgress = value;
				this.OnInfiniteChanged(new InfiniteChangedEventArgs() { InnerProgress = this });
				if (ShowProgressForm)
					this.frmProgress.ProgressSetInfinite(this.infiniteProgress);
			}
		}
		public class InfiniteChangedEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public delegate void InfiniteChangedHandler(object sender, InfiniteChangedEventArgs e);
		public void OnInfiniteChanged(InfiniteChangedEventArgs e)
		{

			if (InfiniteChanged != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { InfiniteChangedEventArgs = e });
					RunProgressThreadEvent();
				}
				else InfiniteChanged(this, e);
		}
		public event InfiniteChangedHandler InfiniteChanged;

		/// <summary>
		/// Stamps the message with the current time in the format dd.MM.yy HH:mm:ss.fff: and passes
		/// the stamped text to listeners and the form.
		/// </summary>
		public void ProgressAddLog(string log)
		{
			try
			{
				string s = DateTime.Now.ToString("dd.MM.yy HH:mm:ss.fff: ") + log;
				// Newest entries go to index 0, so the list stays in newest-first order.
				this.progressLog.Insert(0, s);
				
				this.OnLogAdded(new LogAddedEventArgs() { InnerProgress = this,NewLog=s});
				if (ShowProgressForm)
					this.frmProgress.ProgressAddLog(s);
			}
			catch (Exception e)
			{
				InnerProgressForm2.TraceS.TraceError(DateTime.Now.ToString() + ": {0}", new object[] { e });
			}
		}
		public class LogAddedEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
			public string NewLog { get; set; }
		}
		public delegate void LogAddedHandler(object sender, LogAddedEventArgs e);
		public void OnLogAdded(LogAddedEventArgs e)
		{

			if (LogAdded != null)
				if (!this.RunEventsInSameThread)
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { LogAddedEventArgs = e });
					RunProgressThreadEvent();
				}
				else LogAdded(this, e);
		}
		public event LogAddedHandler LogAdded;

		private List<string> progressLog = new List<string>();

		public class ReadRequestToCloseEventArgs
		{
			public InnerProgress2 InnerProgress { get; set; }
		}
		public delegate bool ReadRequestToCloseHandler(object sender, ReadRequestToCloseEventArgs e);
		/// <summary>
		/// Unlike the other On* methods, this one is synchronous when either
		/// RunReadRequestToCloseEventInSameThread or RunEventsInSameThread is true. That lets a
		/// caller get a fresh answer while keeping other events queued.
		/// </summary>
		public void OnReadRequestToClose(ReadRequestToCloseEventArgs e)
		{
			if (ReadRequestToClose != null)
				if ((!this.RunReadRequestToCloseEventInSameThread) && (!this.RunEventsInSameThread))
				{
					ProgressThreadDataQueue.Enqueue(new ProgressThreadData() { ReadRequestToCloseEventArgs = e });
					RunProgressThreadEvent();
				}
				else this.ProgressRequestToClose = ReadRequestToClose(this, e);
		}
		public event ReadRequestToCloseHandler ReadRequestToClose;
		#endregion

	}
}
