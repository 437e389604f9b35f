// Stand-in for UniWebView (device web view) as plain state: the loaded HTML, shown or hidden, the
// background colour, and the insets that its InsetsForScreenOreitation handler gives on Show.
using UnityEngine;

public enum UniWebViewOrientation
{
	Portrait,
	LandScape
}

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

	internal UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

	internal string html { get; private set; }

	internal bool shown { get; private set; }

	internal Color backgroundColor { get; private set; } = Color.white;

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		html = htmlString;
	}

	// Showing asks the handler (the last one added answers) for the insets of the current orientation.
	public void Show()
	{
		shown = true;
		if (InsetsForScreenOreitation != null)
			insets = InsetsForScreenOreitation(this, Screen.width > Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait);
	}

	public void Hide()
	{
		shown = false;
	}

	public void SetBackgroundColor(Color color)
	{
		backgroundColor = color;
	}
}
