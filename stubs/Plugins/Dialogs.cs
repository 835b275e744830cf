// Stand-in for the iOS and Android native dialogs: each prints a [dialog] line; a dialog with
// choices stays open until the host answers it (Device.Answer).
using System;
using UnityEngine;

public enum IOSDialogResult { YES, NO, RATED, REMIND, DECLINED }

public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class IOSDialog
{
	public event Action<IOSDialogResult> OnComplete;

	public static IOSDialog Create (string title, string message, string yes, string no)
	{
		IOSDialog d = new IOSDialog ();
		Device.Open (title + ": " + message + " [YES: " + yes + ", NO: " + no + "]",
			w => Device.Answers (w, d.OnComplete, IOSDialogResult.YES, IOSDialogResult.NO));
		return d;
	}
}

public class IOSRateUsPopUp
{
	public event Action<IOSDialogResult> OnComplete;
}

public class AndroidRateUsPopUp
{
	public event Action<AndroidDialogResult> OnComplete;

	public static AndroidRateUsPopUp Create (string title, string message, string url, string rate, string later, string never)
	{
		AndroidRateUsPopUp d = new AndroidRateUsPopUp ();
		Device.Open (title + ": " + message + " [RATED: " + rate + ", REMIND: " + later + ", DECLINED: " + never + "]", w => {
			bool rated = w == "RATED";
			if (!Device.Answers (w, d.OnComplete, AndroidDialogResult.RATED, AndroidDialogResult.REMIND, AndroidDialogResult.DECLINED))
				return false;
			if (rated)
				Application.OpenURL (url);
			return true;
		});
		return d;
	}
}

public class MobileNativeMessage
{
	public MobileNativeMessage (string title, string message)
	{
		Engine.Print ("[dialog] " + title + ": " + message);
	}
}

public static class IOSNativePopUpManager
{
	public static void showMessage (string title, string message)
	{
		Engine.Print ("[dialog] " + title + ": " + message);
	}
}
