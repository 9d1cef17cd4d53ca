using System.Runtime.InteropServices;

namespace Meltetix.Objects
{
    /// <summary>
    /// Definuje rozhraní výchozího konvertoru modelu internetového připojení
    /// </summary>
    [ComVisible(false)]
    internal interface IModelConvertor
    {
        /// <summary>
        /// Převod na objekt modelu z objektu aplikačního pro samostatný modul
        /// </summary>
        /// <param name="o">Objekt aplikace</param>
        /// <returns>Výsledný model třídy</returns>
        object ConvertFromModel(object o);
    }
}
