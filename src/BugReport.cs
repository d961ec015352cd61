using UnityEngine;

public class BugReport : MonoBehaviour {
    const string AppType = "Code";

    public void Report() {
        var recipient = "bug@support.example";			//the email address you want to send the email to

        string subject  = "BUG REPORT";
        var body     = string.Empty;

        // The body keeps CRLF line breaks, which are escaped into the mailto URL.
        body += "App Type: " + AppType + "\r\n";                            //the body of the email
        body += "App Version: " + Application.version + "\r\n";    //the body of the email
        body += "\r\n";
        body += "Device Type: " + SystemInfo.deviceModel + "\r\n";
        body += "Operating System: " + SystemInfo.operatingSystem + "\r\n";
        body += "\r\n";
        // Ends without a newline so the user's text follows this label directly.
        body += "Bug: ";

        var url = "mailto:" + recipient +
                   "?subject=" + MyEscapeURL(subject) +
                   "&body=" + MyEscapeURL(body);
        Application.OpenURL(url);
    }

    /// <summary>
    /// EscapeURL turns spaces into "+", but mail clients read mailto query text literally, so "+"
    /// becomes "%20". A literal plus is already encoded as "%2B" and is unaffected.
    /// </summary>
    private static string MyEscapeURL (string url) {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
