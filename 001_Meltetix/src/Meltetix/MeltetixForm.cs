/*
 * A Windows Forms base form that can take its window icon from a project resource.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace Meltetix
{
	[ComVisible(false)]
	public class MeltetixForm : Form
	{
		/// <summary>
		/// Virtual, so derived forms can set a different icon; this class never calls it itself.
		/// </summary>
		public virtual void LoadIcon() {
         this.Icon = global::Meltetix.Properties.Resources.kelpico;
        }
	}
}
