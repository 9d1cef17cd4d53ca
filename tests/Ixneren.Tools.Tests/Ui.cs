using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Ixneren.Tools.Tests
{
    /// <summary>Drives modal windows the way a user would: waits for the form, then acts on its thread.</summary>
    static class Ui
    {
        public static T C<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];
        public static void Click(Form f, string name) => C<Button>(f, name).PerformClick();

        public static void Wait(Func<bool> cond, string what)
        {
            for (int i = 0; i < 200 && !cond(); i++) Thread.Sleep(50);
            Assert.True(cond(), what);
        }

        public static Form WaitForm(Func<Form, bool> which)
        {
            Form f = null;
            Wait(() =>
            {
                try { return (f = Application.OpenForms.Cast<Form>().ToArray().LastOrDefault(x => x.IsHandleCreated && x.Visible && which(x))) != null; }
                catch (InvalidOperationException) { return false; } // the list changed while read
            }, "form shown");
            return f;
        }

        /// <summary>Acts on the form's thread; a failure closes the form and is rethrown here.</summary>
        public static void On(Form f, Action<Form> act)
        {
            Exception err = null;
            f.Invoke(new MethodInvoker(() => { try { act(f); } catch (Exception e) { err = e; f.Dispose(); } }));
            if (err != null) throw new Exception(err.Message, err);
        }

        /// <summary>Runs show() (which opens a modal form) on an STA thread and drives that form with act.</summary>
        public static T Modal<T>(Func<T> show, Action<Form> act)
        {
            T res = default(T);
            Exception err = null;
            var th = new Thread(() => { try { res = show(); } catch (Exception e) { err = e; } });
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            var f = WaitForm(x => true);
            On(f, act);
            if (!th.Join(10000)) { f.BeginInvoke(new MethodInvoker(f.Dispose)); Assert.Fail("dialog not closed"); }
            if (err != null) throw new Exception(err.Message, err);
            return res;
        }
    }

    /// <summary>The editing context a PropertyGrid hands a UITypeEditor.</summary>
    class Ctx : ITypeDescriptorContext
    {
        public Ctx(object instance, string prop) { Instance = instance; PropertyDescriptor = TypeDescriptor.GetProperties(instance)[prop]; }
        public IContainer Container => null;
        public object Instance { get; }
        public PropertyDescriptor PropertyDescriptor { get; }
        public void OnComponentChanged() { }
        public bool OnComponentChanging() => true;
        public object GetService(Type t) => null;
    }
}
