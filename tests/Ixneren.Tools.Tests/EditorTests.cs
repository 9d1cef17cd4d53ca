/*
 * Drives the property-editing library: dynamic attributes, DefaultPropertyDescriptor with its enum
 * and bool converters, the PropertyGrid context menu, and the password, object and collection
 * editors. Device is the edited object and Parts the edited collection. The editor tests run each
 * editor through Modal, whose callback fills in the open dialog and presses its buttons. The class
 * belongs to the xUnit "ui" collection, so its tests do not run in parallel with other tests in
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixneren.Tools.ComponentModel.Design;
using Xunit;
using static Ixneren.Tools.Tests.Ui;

namespace Ixneren.Tools.Tests
{
    /// <summary>
    /// The descriptions are the text the enum converter shows and parses, as checked with "Pomalý".
    /// </summary>
    public enum Mode { [Description("Rýchly")] Fast, [Description("Pomalý")] Slow }

    /// <summary>
    /// The initial values (T1, true, part A) are what the default-value check compares against. The
    /// manager and grid are hidden from the grid and from XML serialization, and Refresh redraws
    /// the attached grid when there is one.
    /// </summary>
    public class Device : IDynamicAttributeManager
    {
        public string Name { get; set; } = "T1";
        public bool Active { get; set; } = true;
        public Mode Mode { get; set; }
        [DisplayName("Položka")] public Part Item { get; set; } = new Part { Code = "A" };
        public PasswordValue Heslo { get; set; } = new PasswordValue();
        [Browsable(false), XmlIgnore] public DynamicAttributeManager DynamicAttributeManager { get; set; } = new DynamicAttributeManager();
        [Browsable(false), XmlIgnore] public PropertyGrid PropertyGrid { get; set; }
        public void Refresh() => PropertyGrid?.Refresh();
    }

    /// <summary>Shows a Device through DefaultPropertyDescriptor, as a grid consumer of the library does.</summary>
    class DeviceDescriptor : CustomTypeDescriptor
    {
        /// <summary>
        /// The described object; every property descriptor reads from it.
        /// </summary>
        readonly object o;
        public DeviceDescriptor(object o) { this.o = o; }
        /// <summary>
        /// Wraps every public property in DefaultPropertyDescriptor and keeps only browsable ones,
        /// so the manager and grid properties never appear as rows.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties() =>
            new PropertyDescriptorCollection(o.GetType().GetProperties().Select(p => new DefaultPropertyDescriptor(p, o)).Where(d => d.IsBrowsable).ToArray());
        /// <summary>
        /// Attribute filters are ignored, and the grid gets the same list.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(Attribute[] a) => GetProperties();
    }

    class DeviceProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Registered for a single instance at the right-click test, so only that Device is shown
        /// through DeviceDescriptor.
        /// </summary>
        public override ICustomTypeDescriptor GetTypeDescriptor(Type t, object o) => new DeviceDescriptor(o);
    }

    /// <summary>
    /// The collection the editor works on. Copy clones every part, so edits touch a copy until the
    /// dialog is accepted.
    /// </summary>
    public class Parts : List<Part>, ICollectionPropertyEditor
    {
        public Parts() { }
        public Parts(IEnumerable<Part> e) : base(e) { }
        public string FormText => "Diely";
        public Icon FormIcon => null;
        public bool IsFormIcon => false;
        public object Copy() => new Parts(this.Select(p => (Part)p.Clone()));
        /// <summary>
        /// OK is refused while any part has an empty code, as the collection test checks.
        /// </summary>
        public bool ControlNewValue(object v) => ((Parts)v).All(p => !string.IsNullOrEmpty(p.Code));
        public bool CanAddItem => true;
        public bool CanRemoveItem => Count > 0;
        /// <summary>
        /// New parts start with code N.
        /// </summary>
        public object AddNewItem() { var p = new Part { Code = "N" }; Add(p); return p; }
        public void DeleteItem(object item) => Remove((Part)item);
        public void PropertyValueChanged(object o, PropertyValueChangedEventArgs e) { }
    }

    [Collection("ui")]
    public class EditorTests
    {
        /// <summary>
        /// After SetDefaultValueAttribute, the unchanged Device equals its defaults. Setting Name
        /// to T2 fails the check, and the out text names the property and both values. Ignoring
        /// Name's default makes the check pass again.
        /// </summary>
        [Fact]
        public void DynamicAttributes_DriveDescriptorAndConverters()
        {
            var d = new Device();
            var dam = d.DynamicAttributeManager;
            dam.SetDefaultValueAttribute(d, null);
            Assert.True(dam.AreAllPropertyEqualDefaultValue(d));
            d.Name = "T2";
            Assert.False(dam.AreAllPropertyEqualDefaultValue(d, out string why));
            Assert.Equal("Property Name is 'T2', but default value is 'T1'.", why);
            dam.SetAttribute(DynamicAttributeType.IgnoreDefaultValueAttribute, d, "Name", true);
            Assert.True(dam.AreAllPropertyEqualDefaultValue(d));

            // A DisplayNameAttribute set at run time shows up in the descriptor's DisplayName.
            dam.SetAttribute(DynamicAttributeType.DisplayNameAttribute, d, "Mode", "Režim");
            var mode = new DefaultPropertyDescriptor(typeof(Device).GetProperty("Mode"), d);
            Assert.Equal("Režim", mode.DisplayName);
            // The grid asks the descriptor for a new converter each time: text comes back before any list was read.
            Assert.Equal(Mode.Slow, mode.Converter.ConvertFrom(null, null, "Pomalý"));
            Assert.Equal(Mode.Fast, mode.Converter.ConvertFrom(null, null, "Fast"));
            // This converter instance sees the ListBindable list set later, so its standard values
            // shrink from both members to Slow alone.
            var ec = (EnumTypeConverter)mode.Converter;
            Assert.Equal("Pomalý", ec.ConvertTo(null, null, Mode.Slow, typeof(string)));
            Assert.Equal(2, ec.GetStandardValues(null).Count);
            dam.SetAttribute(DynamicAttributeType.ListBindableAttribute, d, "Mode", new List<Enum> { Mode.Slow });
            Assert.Equal(new object[] { Mode.Slow }, ec.GetStandardValues(null).Cast<object>());

            // The bool converter shows and parses "Áno" and "Nie".
            var bc = new DefaultPropertyDescriptor(typeof(Device).GetProperty("Active"), d).Converter;
            Assert.Equal("Áno", bc.ConvertTo(null, null, true, typeof(string)));
            Assert.Equal(false, bc.ConvertFrom(null, null, "Nie"));
            Assert.Equal(true, bc.ConvertFrom(null, null, "Áno"));
        }

        /// <summary>Mono's ContextMenu.Show tracks the menu until it is dismissed, as a click elsewhere would.</summary>
        static void Dismiss(Menu m)
        {
            // Reads the menu's private tracker field and invokes its Deactivate method.
            object tracker = typeof(Menu).GetField("tracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
            tracker.GetType().GetMethod("Deactivate", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(tracker, null);
        }

        [Fact]
        public void PropertyGrid_RightClickShowsPropertyContextMenu()
        {
            var d = new Device();
            // The provider is registered for this instance only, so the grid builds
            // DefaultPropertyDescriptor rows; the assertion inside the callback checks this.
            TypeDescriptor.AddProvider(new DeviceProvider(), d);
            bool shown = false;
            var menu = new ContextMenu(new[] { new MenuItem("Obnoviť") });
            // shown becomes true only when the menu actually pops up from the click.
            menu.Popup += (s, e) => shown = true;
            // The menu is attached to property Name, so the click targets that row.
            d.DynamicAttributeManager.SetAttribute(DynamicAttributeType.ContextMenuAttribute, d, "Name", menu);
            // The grid gets its own STA thread with a message loop. IsBackground keeps that thread
            // from holding the test process open.
            var th = new Thread(() =>
            {
                var form = new Form { Size = new Size(300, 400), Text = "grid" };
                form.Controls.Add(d.PropertyGrid = new Ixneren.Tools.Windows.Forms.PropertyGrid { Dock = DockStyle.Fill, SelectedObject = d });
                Application.Run(form);
            }) { IsBackground = true };
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            var f = WaitForm(x => x.Text == "grid");
            Thread.Sleep(500);
            Control view = null;
            On(f, _ =>
            {
                var grid = (Ixneren.Tools.Windows.Forms.PropertyGrid)d.PropertyGrid;
                // Climbs from the selected item to the root, then picks Name among the
                // grandchildren, the rows under each category.
                GridItem root = grid.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                grid.SelectedGridItem = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).First(i => i.Label == "Name");
                Assert.IsType<DefaultPropertyDescriptor>(grid.SelectedGridItem.PropertyDescriptor);
                // A right-button release on the grid's view window, as X delivers it to the message loop;
                // the view draws the rows, so a real click reaches it (on Mono inside a border control).
                view = grid.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Concat(new[] { c })).First(c => c.GetType().Name == "PropertyGridView");
                var xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
                var msgType = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
                // The lParam packs x = 40 in the low word and y = 60 in the high word, the usual
                // mouse-message layout.
                xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null)
                    .Invoke(null, new object[] { view.Handle, Enum.ToObject(msgType, 0x0205), IntPtr.Zero, (IntPtr)((60 << 16) | 40) });
            });
            Wait(() => shown, "context menu shown");
            // Runs on the grid thread. The menu is dismissed before the form closes, so the
            // tracking started by Show ends.
            f.BeginInvoke(new MethodInvoker(() => { Dismiss(menu); f.Hide(); f.Close(); }));
            Wait(() => !f.Visible, "grid form closed");

            // Once the grid is gone, its message filter lets messages pass without an error.
            Wait(() => view.IsDisposed, "grid disposed");
            // Finds, among Application's private message_filters, the filter whose Control field
            // is the disposed view.
            var filter = ((System.Collections.IList)typeof(Application).GetField("message_filters", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                .Cast<IMessageFilter>().Single(x => x.GetType().GetField("Control")?.GetValue(x) == view);
            var log = new System.IO.StringWriter();
            var trace = TraceS.Trace;
            // Trace is swapped for a source that writes to log, so any error the filter traced
            // would show up there.
            TraceS.Trace = new TraceS("LibTestsGrid") { Switch = { Level = System.Diagnostics.SourceLevels.All } };
            TraceS.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(log));
            // 0x0202 is a left-button release, sent with no window handle.
            var m = Message.Create(IntPtr.Zero, 0x0202, IntPtr.Zero, IntPtr.Zero);
            filter.PreFilterMessage(ref m);
            // The original trace is put back before the assertion.
            TraceS.Trace = trace;
            Assert.Equal("", log.ToString());
        }

        /// <summary>
        /// The old password must match, and the confirmation must equal the new password. Each
        /// failure leaves the dialog open with lblError set. EditValue returns the same
        /// PasswordValue, changed in place, and CryptPassword distinguishes č from c.
        /// </summary>
        [Fact]
        public void PasswordEditor_ChecksOldPasswordAndStoresNew()
        {
            var d = new Device();
            d.Heslo.Password = d.Heslo.CryptPassword("stare");
            var ctx = new Ctx(d, "Heslo");
            var ed = new UIPasswordEditor();
            Assert.Equal(UITypeEditorEditStyle.Modal, ed.GetEditStyle(ctx));
            Assert.Same(d.Heslo, Modal(() => ed.EditValue(ctx, ctx, d.Heslo), f =>
            {
                C<TextBox>(f, "txtOld").Text = "zle";
                C<TextBox>(f, "txtNew").Text = C<TextBox>(f, "txtConfirm").Text = "nove1";
                Click(f, "btnOK");
                Assert.Equal("Staré heslo nie je správne.", C<Label>(f, "lblError").Text);
                C<TextBox>(f, "txtOld").Text = "stare";
                C<TextBox>(f, "txtConfirm").Text = "nove2";
                Click(f, "btnOK");
                Assert.Equal("Nové heslo a potvrdenie sa nezhodujú.", C<Label>(f, "lblError").Text);
                C<TextBox>(f, "txtConfirm").Text = "nove1";
                Click(f, "btnOK");
            }));
            Assert.True(d.Heslo.VerifiPassword("nove1"));
            Assert.True(PasswordValue.VerifiPassword("nove1", d.Heslo.Password));
            Assert.False(d.Heslo.VerifiPassword("stare"));
            Assert.NotEqual(d.Heslo.CryptPassword("čaj"), d.Heslo.CryptPassword("caj"));
        }

        /// <summary>
        /// Both UIObjectPropertyEditor types get the same checks, and the dialog title is the
        /// property's DisplayName. Edits go to a copy: OK returns the edited part while d.Item
        /// keeps A, and Cancel returns the original instance. For a PartView the Cancel button is
        /// disabled, and OK returns the same object.
        /// </summary>
        [Theory]
        [InlineData(typeof(Ixneren.Tools.ComponentModel.Design.UIObjectPropertyEditor))]
        [InlineData(typeof(global::Tools.Windows.Design.UIObjectPropertyEditor))]
        public void ObjectPropertyEditor_EditsCloneAndCancels(Type editor)
        {
            var ed = (UITypeEditor)Activator.CreateInstance(editor);
            var d = new Device();
            var ctx = new Ctx(d, "Item");
            var r = (Part)Modal(() => ed.EditValue(ctx, ctx, d.Item), f =>
            {
                Assert.Equal("Položka", f.Text);
                ((Part)C<PropertyGrid>(f, "prgObject").SelectedObject).Code = "B";
                Click(f, "btnOK");
            });
            Assert.Equal("B", r.Code);
            Assert.Equal("A", d.Item.Code);
            Assert.Same(d.Item, Modal(() => ed.EditValue(ctx, ctx, d.Item), f => Click(f, "btnCancel")));
            var plain = new PartView();
            Assert.Same(plain, Modal(() => ed.EditValue(ctx, ctx, plain), f => { Assert.False(C<Button>(f, "btnCancel").Enabled); Click(f, "btnOK"); }));
        }

        /// <summary>
        /// Selecting an entry in the list shows it in the grid. Removing A and adding a part gives
        /// B and N. An empty code makes OK fail and the form stays visible; after setting C, OK
        /// closes the dialog. The result holds B and C while parts keeps A and B, because the
        /// editor works on Copy.
        /// </summary>
        [Fact]
        public void CollectionEditor_AddsRemovesAndValidates()
        {
            var parts = new Parts { new Part { Code = "A" }, new Part { Code = "B" } };
            // Value is read inside the using block, before the dialog is disposed, and returned
            // together with the dialog result.
            var (res, val) = Modal(() => { using (var f = new CollectionPropertyEditorControl(parts)) return (f.ShowDialog(), (Parts)f.Value); }, f =>
            {
                Assert.Equal("Diely", f.Text);
                var lst = C<ListBox>(f, "lstItems");
                lst.SelectedIndex = 0;
                Assert.Same(lst.SelectedItem, C<PropertyGrid>(f, "prgItem").SelectedObject);
                Click(f, "btnRemove");
                Click(f, "btnAdd");
                Assert.Equal(new[] { "B", "N" }, lst.Items.Cast<Part>().Select(p => p.Code));
                ((Part)lst.Items[1]).Code = "";
                Click(f, "btnOK");
                Assert.True(f.Visible);
                ((Part)lst.Items[1]).Code = "C";
                Click(f, "btnOK");
            });
            Assert.Equal(DialogResult.OK, res);
            Assert.Equal(new[] { "B", "C" }, val.Select(p => p.Code));
            Assert.Equal(new[] { "A", "B" }, parts.Select(p => p.Code));
        }
    }
}
