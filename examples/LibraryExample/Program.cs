using System;
using System.Collections.Generic;
using Ixneren.Tools.Security.Cryptography;
using Ixneren.Tools.Sys;
using Ixneren.Tools.Xml.Serialization;

namespace LibraryExample
{
    public class Article : ICloneable
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Article Variant { get; set; }
        public object Clone() => MemberwiseClone();
    }

    public class ArticleList : List<Article> { }

    public class Label
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Calls a few jobs of Ixneren.Tools on its own input and prints what they return.</summary>
    class Program
    {
        static void Main()
        {
            var aes = new AESCryptography();
            string key = aes.GenerateKey(), iv = aes.GenerateInitializeVector();
            string secret = aes.Encrypt("Heslo k databanke: Kôň-42", key, iv);
            Console.WriteLine("AES encrypted:  " + secret);
            Console.WriteLine("AES decrypted:  " + aes.Decrypt(secret, key, iv));

            string code = CheckPointSecurity.CryptCode("SERVIS-7");
            Console.WriteLine("CheckPoint code: " + code + " -> " + CheckPointSecurity.DecryptCode(code));

            var list = new ArticleList { new Article { Code = "8580001", Name = "Mlieko", Variant = new Article { Code = "8580002", Name = "Mlieko 1l" } } };
            var clone = (ArticleList)CloningConverting.CreateDeepClone(list);
            clone[0].Name = "Maslo";
            Console.WriteLine("Deep clone:     original '" + list[0].Name + "', clone '" + clone[0].Name + "'");
            var label = (Label)CloningConverting.ConvertObject(list[0], typeof(Label));
            Console.WriteLine("Converted:      Label " + label.Code + " " + label.Name);

            string xml = Serialization.SerializeToStr(list[0], typeof(Article));
            Console.WriteLine("XML:            " + xml.Replace(Environment.NewLine, " "));
            var back = (Article)Serialization.DeserializeFromString(xml, typeof(Article));
            Console.WriteLine("Deserialized:   " + back.Code + " / variant " + back.Variant.Name);

            Console.WriteLine("Relative path:  " + IOService.EvaluateRelativePath("/srv/meltetix/data", "/srv/meltetix/backup/2024.xml"));
        }
    }
}
