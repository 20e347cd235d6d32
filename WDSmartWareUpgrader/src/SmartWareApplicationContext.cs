/*
 * An application context that ties the message loop to whichever form is current. Setting
 * CurrentForm swaps in and shows a new main form. Closing the main form ends the loop only while
 * _exitApp is true. When the Windows session ends, the main form is closed so that the loop can
 * finish.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WD_SmartWare_Upgrader
{
    public class SmartWareApplicationContext : ApplicationContext
    {

        protected bool _exitApp = true; // false when setting new "main" window

        public SmartWareApplicationContext()
        {
            _exitApp = true;
            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(OnSessionEnding);
        }

        public SmartWareApplicationContext(Form mainForm)
            : base(mainForm)
        {
            _exitApp = true;
            Microsoft.Win32.SystemEvents.SessionEnding += new Microsoft.Win32.SessionEndingEventHandler(OnSessionEnding);
        }

        /// <summary>
        /// The base handler, which ends the message loop, runs only when _exitApp is true. After
        /// it, MainForm is cleared.
        /// </summary>
        protected override void OnMainFormClosed(Object sender, EventArgs e) 
        {
            if (_exitApp)
            {
                base.OnMainFormClosed(sender, e);
                MainForm = null;
            }
        }

        protected void OnSessionEnding(Object sender, Microsoft.Win32.SessionEndingEventArgs e)
        {
            // Forces _exitApp to true before closing, so this close ends the loop.
            _exitApp = true;

            if (null != MainForm)
            {
                MainForm.Close();
            }
        }

        public Form CurrentForm
        {
            get { return MainForm; }
            set 
            {
                if (null != MainForm)
                {
                    _exitApp = false;
                    _exitApp = true;
                }
                // Assigning the form that is already current does nothing, so it is not shown
                // twice.
                if (value !=  MainForm)
                {
                    MainForm = value;
                    MainForm.Show();
                }
            }
        }
    }
}
