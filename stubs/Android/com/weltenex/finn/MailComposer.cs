// Device stand-in for the Java class com.weltenex.finn.MailComposer: prints the mail it would hand to the mail app.
using System;

namespace com.weltenex.finn
{
	public class MailComposer
	{
		public void SendMail(string subject, string body)
		{
			Console.WriteLine("[mail] subject: " + subject);
			foreach (string line in body.Split('\n'))
			{
				Console.WriteLine("[mail] " + line);
			}
		}
	}
}
