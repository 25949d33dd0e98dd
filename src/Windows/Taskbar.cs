/*
 * Reads where the Windows taskbar sits and whether it auto-hides, using appbar messages sent
 * through SHAppBarMessage in shell32. Each property builds a fresh APPBARDATA, sets cbSize, and
 * sends one query. It then translates the native edge code, state value or rectangle into the
 * public result. Nothing is cached, so every read queries the shell again.
 */
using System;
using System.Runtime.InteropServices;

namespace CyveTra.Windows
{
    public enum TaskBarEdge
    {
        Bottom,
        Top,
        Left,
        Right
    }

    public struct TaskBarPosition
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class Taskbar
    {

        #region Sub Types

        /// <summary>
        /// Members count up from zero so their values match the shell message numbers. Reordering
        /// or inserting one would send a different message.
        /// </summary>
        enum ABMsg : int
        {
            ABM_NEW = 0,
            ABM_REMOVE,
            ABM_QUERYPOS,
            ABM_SETPOS,
            ABM_GETSTATE,
            ABM_GETTASKBARPOS,
            ABM_ACTIVATE,
            ABM_GETAUTOHIDEBAR,
            ABM_SETAUTOHIDEBAR,
            ABM_WINDOWPOSCHANGED,
            ABM_SETSTATE
        }

        /// <summary>
        /// Native edge codes run left, top, right, bottom, unlike TaskBarEdge. The properties
        /// therefore map them through a switch instead of casting.
        /// </summary>
        enum ABEdge : int
        {
            ABE_LEFT = 0,
            ABE_TOP,
            ABE_RIGHT,
            ABE_BOTTOM
        }

        enum ABState : int
        {
            ABS_MANUAL = 0,
            ABS_AUTOHIDE,
            ABS_ALWAYSONTOP,
            ABS_AUTOHIDEANDONTOP
        }

        /// <summary>
        /// Field order mirrors the native structure that SHAppBarMessage fills. The IntPtr fields
        /// make its marshaled size differ between 32- and 64-bit processes, hence cbSize comes from
        /// Marshal.SizeOf.
        /// </summary>
        struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        #endregion
        [DllImport("SHELL32", CallingConvention = CallingConvention.StdCall)]
        static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        public static TaskBarEdge Edge
        {
            get
            {
                APPBARDATA abd = new APPBARDATA();
                abd.cbSize = Marshal.SizeOf(abd);
                SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);

                switch ((ABEdge)abd.uEdge)
                {
                    case ABEdge.ABE_BOTTOM:
                        return TaskBarEdge.Bottom;
                    case ABEdge.ABE_TOP:
                        return TaskBarEdge.Top;
                    case ABEdge.ABE_LEFT:
                        return TaskBarEdge.Left;
                    case ABEdge.ABE_RIGHT:
                        return TaskBarEdge.Right; 
                }
                return TaskBarEdge.Bottom; // default is at the bottom.
            }
        }

        public static bool AutoHide
        {
            get
            {
                APPBARDATA abd = new APPBARDATA();
                abd.cbSize = Marshal.SizeOf(abd);
                // For ABM_GETSTATE the state is the return value; abd is not read afterwards.
                uint taskbarState = SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abd);

                // Only the exact values 1 and 3 count as auto-hide. Always-on-top alone (2) or
                // manual (0) gives false.
                if (taskbarState == (int)ABState.ABS_AUTOHIDE)
                {
                    return true;
                }
                if (taskbarState == (int)ABState.ABS_AUTOHIDEANDONTOP)
                {
                    return true;
                }

                return false;
            }

        }

        /// <summary>
        /// Gives the bar's thickness across its edge. For a bottom bar with rc.top 1040 and
        /// rc.bottom 1080 this is 40. For a left bar from 0 to 62 it is 62.
        /// </summary>
        public static int Height
        {
            get
            {
                APPBARDATA abd = new APPBARDATA();
                abd.cbSize = Marshal.SizeOf(abd);
                SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);

                switch ((ABEdge)abd.uEdge)
                {
                    case ABEdge.ABE_BOTTOM:
                        return abd.rc.bottom - abd.rc.top;
                    case ABEdge.ABE_TOP:
                        return abd.rc.bottom - abd.rc.top;
                    case ABEdge.ABE_LEFT:
                        return abd.rc.right - abd.rc.left;
                    case ABEdge.ABE_RIGHT:
                        return abd.rc.right - abd.rc.left;
                }
                // Any other edge code falls back to the vertical extent.
                return abd.rc.bottom - abd.rc.top;
            }
        }

        public static TaskBarPosition Position
        {
            get
            {
                APPBARDATA abd = new APPBARDATA();
                abd.cbSize = Marshal.SizeOf(abd);
                SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);

                TaskBarPosition position;
                position.Bottom = abd.rc.bottom;
                position.Left = abd.rc.left;
                position.Top = abd.rc.top;
                position.Right = abd.rc.right;

                return position;
            }
        }

    }
}
