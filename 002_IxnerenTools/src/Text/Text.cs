using System.Globalization;
using System.Text;

namespace Ixneren.Tools.Text
{
    public static class Text
    {
        /// <summary>
        /// Odstráni diakritiku (á -> a, č -> c, ô -> o). Null vráti "".
        /// </summary>
        public static string ConvertNationalToBasic(string text)
        {
            if (text == null) return "";
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
