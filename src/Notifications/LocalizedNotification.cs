/*
 * Supplies a Prism interaction notification whose title comes from a localized resource at
 * construction, with content left for the caller to set.
 */
using AlraNor.Common.Resources;
using Prism.Interactivity.InteractionRequest;
using System.Runtime.CompilerServices;

namespace Notifications
{
	internal class LocalizedNotification : INotification
	{
		private object content;

		private string title;

		public object Content
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return content;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				content = value;
			}
		}

		public string Title
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return title;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				title = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LocalizedNotification()
		{
			// The string table yields the key, which the shared resource manager resolves into the
			// title; callers may still overwrite it.
			Title = CommonResourceManager.Instance.GetResourceString(Localization.StringTable.GetString(14946));
		}
	}
}
