/*
 * Wraps a Windows Forms tray icon for the server. The NotifyIcon property creates the icon lazily
 * through Initialize, which sets the default tooltip and balloon settings. Tooltip text is built
 * with the executing assembly's version appended when it fits. Exit handling hides the icon, and
 * SetEmbedded makes it visible once click handling is attached.
 */
using Meltetix.Classes;
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Meltetix.Classes
{
    [ComVisible(false)]
    public class MeltetixNotifyIcon
    {
        private NotifyIcon notifyIcon;

        [ComVisible(false)]
        public delegate void NotifyHandler(string message);
        public event NotifyHandler Notify;

        public MeltetixNotifyIcon()
        {
            // Hiding the icon at exit stops the tray from showing a stale icon after the process
            // ends; this does nothing if the icon was never created.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (notifyIcon != null)
                notifyIcon.Visible = false;
        }

        public NotifyIcon NotifyIcon
        {
            get
            {
                // Reading this property creates the icon on demand. A null assigned through the
                // setter is replaced with a fresh icon on the next read.
                if (notifyIcon == null)
                    Initialize();
                return notifyIcon;
            }
            set
            {
                notifyIcon = value;
            }
        }


        public Icon Icon
        {
            get
            {
                return NotifyIcon.Icon;
            }
            set
            {
                NotifyIcon.Icon = value;
            }
        }

        public string NotifyIconText
        {
            get
            {
                return NotifyIcon.Text;
            }
            set
            {
                string tmpTip = value;
                //assure that the assembly version is available in tooltip, if tooltip length less than 50 chars
                if (string.IsNullOrEmpty(tmpTip))
                    NotifyIcon.Text = "lorviTo Meltetix Server " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                else
                {
                    if (tmpTip.Length < 50)
                    {
                        tmpTip = string.Format("{0}\n{1} {2}", value, "lorviTo Meltetix Server", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                        if (tmpTip.Length >= 64)    //resolve exception when tooltip greater than 64 chars long after adding the version info.
                            tmpTip = value;
                    }
                    // A 70-character tip becomes its first 59 characters plus "...", which is 62
                    // characters and stays under the 64-character limit.
                    if (tmpTip.Length >= 64)
                        tmpTip = tmpTip.Substring(0, 59) + "...";
                    NotifyIcon.Text = tmpTip;
                }
            }
        }

        public void Initialize()
        {
            if (notifyIcon == null)
            {
                notifyIcon = new NotifyIcon();
            }
            // Running this again on an existing icon resets its text and balloon settings to the
            // defaults.
            notifyIcon.Text = "lorviTo Meltetix Server " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            notifyIcon.BalloonTipTitle = "lorviTo Meltetix Server";
            notifyIcon.BalloonTipText = "lorviTo Meltetix Server";
            notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
        }

        public void ShowBalloonTip(string message, ToolTipIcon iconType)
        {
            ShowBalloonTip(message, iconType, false);
        }
        public void ShowBalloonTip(string message, ToolTipIcon iconType, bool forceShowIgnoreConfig)
        {
            // The 10 is the balloon timeout in milliseconds.
            NotifyIcon.ShowBalloonTip(10, "lorviTo Meltetix Server", message, iconType);
        }

        public void SetEmbedded()
        {

            // Each call adds another subscription, so the handler runs once per call.
            GlobalMeltetix.MeltetixNotifyIcon.NotifyIcon.Click += new EventHandler(NotifyIcon_Click);
            SetVisible(true);
        }

        void NotifyIcon_Click(object sender, EventArgs e)
        {

        }

        public void SetVisible(bool visible)
        {
            // Before the icon has been created this does nothing.
            if (notifyIcon != null)
                notifyIcon.Visible = visible;
        }

        internal void RefreshCM(bool? deviceIsReady)
        {

        }

        internal void RefreshIcon(bool? deviceIsReady)
        {
            // An empty value makes the setter fall back to the name-plus-version tooltip.
            NotifyIconText = "";
        }
    }
}
