// Stand-in for the device's mail composer (the native plugin that opens a support e-mail): records each request.
using System;

public static class SupportMailComposer
{
	/// <summary>How many times the support mail composer was asked to open.</summary>
	public static int requests;

	/// <summary>A short description of the last request.</summary>
	public static string lastRequest;

	public static void sendSupportMail()
	{
		requests++;
		lastRequest = "support mail composer opened (request " + requests + ")";
		Console.WriteLine("[MailComposer] " + lastRequest);
	}
}
