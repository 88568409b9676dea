/*
 * Defines an event-argument type that carries no data, plus integer event codes that all lie above
 * WM_APP (0x8000).
 */
using System;
using System.Windows.Forms;

namespace BrateNex
{
    public class HotTabECEventArgs : EventArgs {
        public const int WM_APP = 0x8000;
        public HotTabECEventArgs() { }
        public const int ECEvent_LockShort = 0x8025;
        public const int ECEvent_MenuShort = 0x8026; 
        public const int ECEvent_WinShort = 0x8027;
        public const int ECEvent_F1Short = 0x8028; 
        public const int ECEvent_F2Short = 0x8029; 
        /// <summary>
        /// Codes jump from 0x8029 to 0x8030, leaving 0x802A to 0x802F unused.
        /// </summary>
        public const int ECEvent_Touch = 0x8030; 
        public const int ECEvent_Mutex = 0x8031;
        public const int ECEvent_Resume = 0x8032; 
    }
}
