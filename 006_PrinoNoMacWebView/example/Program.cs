// Shows a page over the left half of the window, then hides it again.
using System;
using PrinoNo.MacWebView;

const string url = "https://example.org/";
IntPtr view = MacWebViewBridge.ShowWith(url, 0f, 0f, 0.5f, 1f);
Console.WriteLine($"shown {url} at x 0, y 0, width 0.5, height 1 (view 0x{view:x})");
MacWebViewBridge.Hide(view);
Console.WriteLine($"hidden (view 0x{view:x})");
