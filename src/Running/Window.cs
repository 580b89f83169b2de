/*
 * Declares a check-and-apply patch contract, a delegate with the Win32 window-procedure signature,
 * and a receiver for command-line argument lists.
 */
using System;
using System.Collections.Generic;

namespace Running {
	internal interface IConfigPatch {
		bool IsApplied ();
		void Apply ();
	}
}

namespace WindowMessages {
	internal delegate IntPtr OverlayState (IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
}

namespace AlraNor {
	public interface ISingleInstanceApp {
		bool SignalExternalCommandLineArgs (IList<string> args);
	}
}
