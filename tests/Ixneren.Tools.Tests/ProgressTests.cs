/*
 * Drives the shared progress windows of InnerProgress2 and InnerProgress through nested step
 * ranges, the Stop button and event delivery. Values read back on a scale where the whole outer
 * range is 1,000,000. An inner range maps its own maximum onto a slice of the enclosing range, so
 * each test sets the outer maximum first, then opens an inner range and sets its maximum and
 * value. The Stop button only raises a request flag, which CheckReguestToCloseAndThrowException
 * turns into an exception.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ixneren.Tools.Windows.Forms;
using Xunit;
using static Ixneren.Tools.Tests.Ui;

namespace Ixneren.Tools.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so they do not touch the static
    /// progress window at the same time.
    /// </summary>
    [Collection("ui")]
    public class ProgressTests
    {
        /// <summary>Presses the window's Stop button and answers the question box with Yes.</summary>
        static void PressStop(Form f)
        {
            // BeginInvoke queues the click on the window's thread without waiting, because the
            // click opens a modal question box that would block until answered; setting
            // DialogResult on that box closes it with Yes.
            f.BeginInvoke(new MethodInvoker(() => Click(f, "btnStop")));
            var box = WaitForm(x => x.Text == "Prerušenie operácie");
            box.Invoke(new MethodInvoker(() => box.DialogResult = DialogResult.Yes));
        }

        [Fact]
        public void InnerProgress2_NestedRangesAndStop()
        {
            var p = InnerProgress2.Progress;
            p.StartProgress(false);
            var f = p.ProgressForm;
            Wait(() => f.IsShowed, "progress shown");
            p.ProgressSet(10, "Import");
            p.ProgressValue = 5;
            Assert.Equal(50, p.ProgressValuePercent);
            p.InnerProgressStart(2, 4, "Položky");
            p.ProgressMaximum = 100;
            p.ProgressValue = 50;
            // The inner range covers outer steps 2 to 4, so 50 of 100 lands on outer step 3, which
            // reads back as 3/10 of 1,000,000 = 300000.
            Assert.Equal(300000, p.ProgressValue);
            // With an inner range still open, StopProgress is expected to leave the window open.
            p.StopProgress();
            Assert.False(f.IsDisposed);
            p.InnerProgressStop();
            p.InnerProgressStart(3, 5, "Doklady");
            p.ProgressMaximum = 3;
            p.InnerProgressStart(0, 1, "Záznamy");
            p.ProgressMaximum = 2;
            p.InnerProgressStop(); // back in "Doklady", whose steps start at the outer 3
            p.ProgressValue = 0;
            // Step 0 of the inner range starts at outer step 3, so it reads as 300000.
            Assert.Equal(300000, p.ProgressValue);
            p.InnerProgressStop();
            p.ProgressValue = 4;
            // Outer step 4 of 10 reads as 400000 and appears as 40% in the title.
            Assert.Equal(400000, p.ProgressValue);
            Wait(() => f.Text == "40% Priebehu", "title shows the percentage");

            PressStop(f);
            Wait(() => p.ProgressRequestToClose, "stop requested");
            Assert.Throws<ProgressCloseException>(() => p.CheckReguestToCloseAndThrowException());
            p.StopProgress();
            Wait(() => f.IsDisposed, "progress closed");
            // The final StopProgress also clears the pending close request.
            Assert.False(p.ProgressRequestToClose);
        }

        [Fact]
        public void InnerProgress2_EventsReachHandlers()
        {
            var p = InnerProgress2.Progress.GetNewProgress();
            int n = 0;
            p.LogAdded += (s, e) => Interlocked.Increment(ref n);
            // Four threads raise 20000 events each, and the handler counts them with Interlocked.
            // The total of 80000 is waited for rather than asserted at once, so delivery need not
            // be finished when the loop returns.
            Parallel.For(0, 4, t => { for (int i = 0; i < 20000; i++) p.OnLogAdded(new InnerProgress2.LogAddedEventArgs { InnerProgress = p }); });
            Wait(() => n == 80000, "every event raised from four threads delivered");

            var q = InnerProgress2.Progress.GetNewProgress();
            // Set before the check, so that a true answer from the ReadRequestToClose handler is
            // expected to make the check throw.
            q.RunEventsInSameThread = true;
            q.ReadRequestToClose += (s, e) => true;
            Assert.Throws<ProgressCloseException>(() => q.CheckReguestToCloseAndThrowException());
        }

        [Fact]
        public void InnerProgress_NestedRangesAndStop()
        {
            var ip = new InnerProgress();
            ip.StartProgress(false);
            var f = InnerProgress.ProgressForm;
            Wait(() => f.IsShowed, "progress shown");
            var bar = f.Controls.OfType<ProgressBar>().Single();
            f.ProgressMaximum = 10;
            f.InnerProgressStart(5, 10, "Záznamy");
            f.ProgressMaximum = 4;
            f.ProgressValue = 2;
            // Inner range 5 to 10 split into 4 steps puts step 2 at outer 7.5, so the bar holds
            // 750000.
            Wait(() => bar.Value == 750000, "nested value on the bar");
            ip.StopProgress();
            Assert.False(f.IsDisposed);
            f.InnerProgressStop();
            f.ProgressValue = 3;
            Wait(() => bar.Value == 300000, "outer value on the bar");

            // Unlike PressStop, no question box is answered here; the click alone is expected to
            // set the request flag.
            f.BeginInvoke(new MethodInvoker(() => Click(f, "btnStop")));
            Wait(() => InnerProgress.ProgressRequestToClose, "stop requested");
            Assert.Throws<ProgressCloseException>(() => InnerProgress.CheckReguestToCloseAndThrowException());
            ip.StopProgress();
            Wait(() => f.IsDisposed, "progress closed");
            Assert.False(InnerProgress.ProgressRequestToClose);
        }
    }
}
