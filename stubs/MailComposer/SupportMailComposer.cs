// Stand-in for the device's mail composer (the native plugin that opens a support e-mail): records each request.
using System;

public static class SupportMailComposer
{
	/// <summary>How many times the support mail composer was asked to open.</summary>
	public static int requests;

	public static void sendSupportMail()
	{
		requests++;
		Console.WriteLine("[MailComposer] support mail composer opened (request " + requests + ")");
	}
}
