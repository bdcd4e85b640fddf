/*
 * Native dialog modes: WEBVIEW_DIALOG_MODE is explicitly 0, and FAST_APP_SWITCH_SHARE_DIALOG
 * follows as 1.
 */
namespace NativeDialogModes
{
	public enum eModes
	{
		WEBVIEW_DIALOG_MODE = 0,
		FAST_APP_SWITCH_SHARE_DIALOG,
	};
}
