/*
 * Creates a layered popup overlay window over a parent window's client area and keeps it there.
 * The overlay is as tall as the client area, and either as wide or, once detection is set, as wide
 * as height times an aspect ratio, optionally centered horizontally on the parent. Attach builds
 * and shows the window once, Reposition recomputes the same geometry later, and Close disposes it.
 */
using AlraNor.Common.WinApi;
using System;
using Microsoft.Practices.ServiceLocation;
using System.Drawing;
using System.Windows.Interop;


namespace Overlay {
    internal class ClientWindowOverlay{
		private IntPtr m_Parent;
		private OverlayWindow m_Overlay;
		private readonly string m_DebugFileName;
		private bool m_IsEnabled;
		private IntPtr m_OverlayHandle;
		private bool m_IsDetected;
		private bool m_IsShown;
		/// <summary>
		/// Width-to-height ratios used only while IsDetected is true; GetCurrentAspectRatio picks
		/// the centered one when CenterScreen is set.
		/// </summary>
		private double m_AspectRatio;
		private double m_CenteredAspectRatio;

		public bool GetIsEnabled(){
			return (m_IsEnabled);
		}
		public void SetIsEnabled(bool value){
			m_IsEnabled = value;
		}
		public IntPtr GetOverlayHandle(){
			return m_OverlayHandle;
		}
		private void SetOverlayHandle(IntPtr value){
			m_OverlayHandle = value;
		}
		public bool GetIsDetected(){
			return (m_IsDetected);
		}
		public void SetIsDetected(bool value){
			m_IsDetected = value;
		}
		public bool GetIsShown(){
			return (m_IsShown);
		}
		public void SetIsShown(bool value){
			m_IsShown = value;
		}
		public bool CenterScreen{ get; set;}
		public string Title{ get; private set;}
		public double GetCurrentAspectRatio(){
			if(!this.CenterScreen) {
				return(this.GetAspectRatio());
				}
			return(this.GetCenteredAspectRatio());
		}
		public double GetAspectRatio(){
			return(m_AspectRatio);
		}
		public void SetAspectRatio(double value){
			m_AspectRatio = value;
		}
		public double GetCenteredAspectRatio(){
			return(m_CenteredAspectRatio);
		}
		public void SetCenteredAspectRatio(double value){
			m_CenteredAspectRatio = value;
		}
		/// <summary>
		/// Needs a prior Attach, since m_Overlay is created there.
		/// </summary>
		public OverlayState GetOverlayState(){
			return(m_Overlay.GetState());
		}
        /// <summary>
        /// IsDetected is left false, so until it is set the overlay simply matches the parent's
        /// client width.
        /// </summary>
        public ClientWindowOverlay(string _DebugFileName){
			m_AspectRatio = 1.0;
			m_CenteredAspectRatio = 1.4;
            m_DebugFileName = _DebugFileName;
			
			m_Parent = IntPtr.Zero;
			SetOverlayHandle(IntPtr.Zero);
			SetIsEnabled(false);
			SetIsShown(false);
		}
		public void Attach(IntPtr parentHandle, string title){
			// Attach only takes effect once; later calls keep the existing window.
			if(this.m_Overlay != null) {
                return;
            }

			// Read at attach time, overwriting any CenterScreen value set before.
			this.CenterScreen = ServiceLocator.Current.GetInstance<ISettingsStore>().GetSettings().CenterScreen;

			m_Parent = parentHandle;
			RECT parentRect = new RECT();
			WinApi.GetClientRect(m_Parent, ref parentRect);
			var parentLocation = new System.Drawing.Point(parentRect.Left, parentRect.Top);
			// The popup is placed in screen coordinates, so the client origin is converted from
			// parent-relative to screen.
			WinApi.ClientToScreen(m_Parent, ref parentLocation);
			var parentSizeX = parentRect.Right - parentRect.Left;
			var parentSizeY = parentRect.Bottom - parentRect.Top;

			var sizeX = parentSizeX;
			// Example: a 800x600 client area, detected, with CenterScreen and ratio 1.4, gives
			// width 840.
			if(this.GetIsDetected()) {
				sizeX = (int)(this.GetCurrentAspectRatio() * parentSizeY);
            }

			var overlaySize = new System.Drawing.Size(sizeX, parentSizeY);
			if(this.CenterScreen) {
				// Continuing the example, X moves left by (840 - 800) / 2 = 20 so the wider
				// overlay stays centered; a narrower overlay moves right instead.
				parentLocation.X = parentLocation.X - (sizeX - (parentRect.Right - parentRect.Left)) / 2;
			}
            // WS_POPUP | WS_CLIPSIBLINGS
            uint style = 0x84000000u;
            // WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_NOPARENTNOTIFY
            uint exStyle = 0x08080004u;
			m_Overlay = new OverlayWindow(m_DebugFileName, title, m_Parent, style, exStyle, parentLocation, overlaySize);
			// The window is made visible, and Title is recorded, only when creation returned a
			// real handle.
			if(m_Overlay.Handle() != System.IntPtr.Zero) {
				// LWA_ALPHA
				WinApi.SetLayeredWindowAttributes(m_Overlay.Handle(), 0u, 0, 2u);
				WinApi.ShowWindow(m_Overlay.Handle(), ShowWindowCommands.Show);
				SetIsShown(true);
				Title = title;
			}
			// Stored even when zero, so callers can check GetOverlayHandle for a failed creation.
			SetOverlayHandle(m_Overlay.Handle());
		}
		public void SetTitle(string title)
		{
            if (m_Overlay == null) { return; }

			WinApi.SetWindowText(m_Overlay.Handle(), title);
			Title = title;
		}
		public void Reposition()
		{
			// Does nothing before a successful Attach or without a parent.
			if (m_Parent != System.IntPtr.Zero && m_Overlay != null && m_Overlay.Handle() != System.IntPtr.Zero) 
			{
				RECT parentRect = new RECT();
				WinApi.GetClientRect(m_Parent, ref parentRect);
				var parentLocation = new System.Drawing.Point(parentRect.Left, parentRect.Top);
				WinApi.ClientToScreen(m_Parent, ref parentLocation);
				var parentSize = new System.Drawing.Size(parentRect.Right - parentRect.Left, parentRect.Bottom - parentRect.Top);


				var overlaySizeX = GetIsDetected() ? (int)(GetCurrentAspectRatio() * parentSize.Height) : parentSize.Width;
				if(this.CenterScreen) {
					parentLocation.X = parentLocation.X - (overlaySizeX - parentSize.Width) / 2;
				}
				// The last argument asks MoveWindow not to repaint after moving.
				WinApi.MoveWindow(m_Overlay.Handle(), parentLocation.X, parentLocation.Y, overlaySizeX, parentSize.Height, false);
			}
		}

        public void Close()
        {
            if (m_Overlay != null)
            {
                // m_Overlay is not cleared here, so a later Attach still returns early.
                m_Overlay.Dispose();
            }
        }
    }
}
