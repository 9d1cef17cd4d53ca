/*
 * Round-trips small objects through the XML serialization helpers, including step-by-step upgrades
 * of stored versioned files, and checks XML joining, XSL transforms, deep cloning, name-based type
 * conversion and relative path calculation. Part, PartList and PartView are the sample shapes for
 * cloning and conversion. Cfg supplies the upgrade rules that Serialization.Deserialize applies
 * while it reads a versioned file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Ixneren.Tools.Sys;
using Ixneren.Tools.Xml;
using Ixneren.Tools.Xml.Serialization;
using Xunit;

namespace Ixneren.Tools.Tests
{
    /// <summary>
    /// MemberwiseClone copies fields shallowly, so a clone shares its Sub instance with the source.
    /// </summary>
    public class Part : ICloneable
    {
        public string Code { get; set; }
        public Part Sub { get; set; }
        public int Qty { get; set; }
        public object Clone() => MemberwiseClone();
    }

    public class PartList : List<Part> { }

    public class PartView
    {
        public string Code { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// RequestVersion is the target version, GetNewVersion gives the next step, and Update changes
    /// the data at a step. XmlIgnore keeps RequestVersion out of the stored XML.
    /// </summary>
    public class Cfg : IXmlSerializationUpdate
    {
        public string Version { get; set; }
        public int Port { get; set; }
        [XmlIgnore] public string RequestVersion => "1.2";
        public SerializationUpdateStatus Update(Version v)
        {
            // Every other version passes through unchanged, so a file starting at 1.0 gets the
            // port adjustment exactly once.
            if (v != new Version(1, 1)) return SerializationUpdateStatus.NoChanges;
            Port += 21000;
            return SerializationUpdateStatus.Updated;
        }
        /// <summary>
        /// A major version of 1 steps to the next minor. Any other major version returns null, so
        /// there is no upgrade path; for example, 0.9 gives null.
        /// </summary>
        public Version GetNewVersion(Version v) => v.Major == 1 ? new Version(1, v.Minor + 1) : null;
    }

    public class XmlSysTests
    {
        [Fact]
        public void Serialization_RoundTripsThroughStringAndFile()
        {
            var p = new Part { Code = "A-1", Qty = 5, Sub = new Part { Code = "x" } };
            string xml = Serialization.SerializeToStr(p, typeof(Part));
            Assert.Contains("<Code>A-1</Code>", xml);
            var back = (Part)Serialization.DeserializeFromString(xml, typeof(Part));
            Assert.Equal(5, back.Qty);
            string file = Path.Combine(Host.Temp, "part.xml");
            Serialization.Serialize(p, typeof(Part)).Save(file);
            Assert.Equal("x", ((Part)Serialization.Deserialize(file, typeof(Part))).Sub.Code);
            // A missing file yields null instead of an exception.
            Assert.Null(Serialization.Deserialize(file + ".none", typeof(Part)));
            Exception ex = null;
            // Qty cannot be parsed from "x". With false passed, the call returns the supplied
            // default object p and reports the parse error through ex.
            Assert.Same(p, Serialization.DeserializeFromString("<Part><Qty>x</Qty></Part>", typeof(Part), false, p, ref ex));
            Assert.NotNull(ex);
        }

        [Fact]
        public void Deserialize_UpgradesStoredVersionStepByStep()
        {
            string file = Path.Combine(Host.Temp, "cfg.xml");
            File.WriteAllText(file, "<Cfg><Version>1.0</Version><Port>210</Port></Cfg>");
            // Trace: 1.0 steps to 1.1, where Port becomes 210 + 21000 = 21210, then to 1.2, which
            // matches RequestVersion; the upgraded object is also written back to the file.
            var c = (Cfg)Serialization.Deserialize(file, typeof(Cfg));
            Assert.Equal("1.2", c.Version);
            Assert.Equal(21210, c.Port);
            Assert.Contains("<Version>1.2</Version>", File.ReadAllText(file));
            File.WriteAllText(file, "<Cfg><Version>1.3</Version></Cfg>");
            // 1.3 is above the requested 1.2 and cannot be upgraded, so it reports NewestVersion.
            Assert.Equal(SerializationUpdateError.NewestVersion, Assert.Throws<SerializationUpdateException>(() => Serialization.Deserialize(file, typeof(Cfg))).SerializationUpdateError);
            File.WriteAllText(file, "<Cfg><Version>0.9</Version></Cfg>");
            // 0.9 has major version 0, so GetNewVersion returns null and the failure is
            // UnupdateVersion.
            Assert.Equal(SerializationUpdateError.UnupdateVersion, Assert.Throws<SerializationUpdateException>(() => Serialization.Deserialize(file, typeof(Cfg))).SerializationUpdateError);
        }

        [Fact]
        public void XmlService_JoinsAndTransforms()
        {
            var a = new XmlDocument(); a.LoadXml("<items><i>1</i></items>");
            var b = new XmlDocument(); b.LoadXml("<more><i>2</i><i>3</i></more>");
            // The children of b's root are appended under a's root, and a itself is returned.
            Assert.Same(a, XmlService.JoinXml(a, b));
            Assert.Equal("<items><i>1</i><i>2</i><i>3</i></items>", a.OuterXml);
            string xsl = Path.Combine(Host.Temp, "sum.xsl");
            File.WriteAllText(xsl, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>" +
                "<xsl:template match=\"/\">sum=<xsl:value-of select=\"sum(//i)\"/></xsl:template></xsl:stylesheet>");
            // The stylesheet sums every i element: 1 + 2 + 3 = 6.
            Assert.Equal("sum=6", XmlService.XslTransformDocument(a, xsl));
        }

        [Fact]
        public void CloningConverting_DeepClonesAndConverts()
        {
            var list = new PartList { new Part { Code = "A", Sub = new Part() }, null, new Part { Code = "B" } };
            var clone = (PartList)CloningConverting.CreateDeepClone(list);
            Assert.Equal(3, clone.Count);
            // Null entries keep their position in the clone.
            Assert.Null(clone[1]);
            Assert.NotSame(list[0], clone[0]);
            Assert.Equal("B", clone[2].Code);
            Assert.Equal(new List<int> { 1, 2 }, CloningConverting.CreateDeepClone(new List<int> { 1, 2 }));

            var copy = (Part)list[0].Clone();
            // The result is discarded, and the test expects the call to give copy its own Sub,
            // distinct from the one Clone shared with list[0].
            CloningConverting.CreateDeepClone(copy);
            Assert.NotSame(list[0].Sub, copy.Sub);

            // Properties are matched by name: Code carries over, while Note has no source and
            // stays null.
            var view = (PartView)CloningConverting.ConvertObject(list[0], typeof(PartView));
            Assert.Equal("A", view.Code);
            Assert.Null(view.Note);
            // Converting to the type the object already has returns the same instance.
            Assert.Same(list, CloningConverting.ConvertObject(list, typeof(List<Part>)));
            var views = (List<PartView>)CloningConverting.ConvertCollection(list, typeof(List<PartView>), typeof(PartView));
            // Three entries give only two views, so the null element is dropped.
            Assert.Equal(new[] { "A", "B" }, views.ConvertAll(v => v.Code));
        }

        [Fact]
        public void IOService_EvaluatesRelativePaths()
        {
            char s = Path.DirectorySeparatorChar;
            // Paths are written with slashes and switched to the platform separator, so the
            // expectations hold on any OS.
            string P(string p) => p.Replace('/', s);
            Assert.Equal(P("../Img/a.png"), IOService.EvaluateRelativePath(P("/app/Data"), P("/app/Img/a.png")));
            // The base differs only in letter case and ends in a separator, yet it still counts as
            // containing the target, which gives a path starting with ./.
            Assert.Equal(P("./sub/a.txt"), IOService.EvaluateRelativePath(P("/App/"), P("/app/sub/a.txt")));
            // With false as the third argument, the absolute target comes back unchanged.
            Assert.Equal(P("/app/Img/a.png"), IOService.EvaluateRelativePath(P("/app/Data"), P("/app/Img/a.png"), false));
            // The two paths share no directory below the root, so the absolute target is returned.
            Assert.Equal(P("/srv/a.txt"), IOService.EvaluateRelativePath(P("/app"), P("/srv/a.txt")));
        }
    }
}
