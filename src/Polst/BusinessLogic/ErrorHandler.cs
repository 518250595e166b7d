using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Text;
using System.Web;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Mails the text of an error to the address in appSetting "ErrorEmailTo" (from "ErrorEmailFrom")
    /// through the SMTP settings of the configuration. Never throws: a mail that cannot be sent is
    /// dropped.
    /// </summary>
    public class ErrorHandler
    {
        private const int MaxSubjectLength = 200;

        public void SendErrorEmail(Exception ex)
        {
            SendErrorEmail(null, ex);
        }

        /// <summary>
        /// Sends the error; source is the type the error was caught in (may be null).
        /// </summary>
        public void SendErrorEmail(Type source, Exception ex)
        {
            try
            {
                string to = ConfigurationManager.AppSettings["ErrorEmailTo"];
                if (string.IsNullOrWhiteSpace(to))
                {
                    return;
                }
                using (MailMessage message = new MailMessage(ConfigurationManager.AppSettings["ErrorEmailFrom"], to))
                using (SmtpClient client = new SmtpClient())
                {
                    // Mono's SmtpClient takes only the network settings from the configuration, so
                    // a configured pickup folder is applied here (the same values on .NET).
                    SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
                    if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    // A pickup folder that does not exist yet is created, so the first error of a
                    // fresh install is not lost.
                    if (client.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory
                        && !string.IsNullOrEmpty(client.PickupDirectoryLocation))
                    {
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }
                    message.Subject = BuildSubject(source, ex);
                    message.Body = BuildBody(source, ex);
                    message.IsBodyHtml = false;
                    message.SubjectEncoding = Encoding.UTF8;
                    message.BodyEncoding = Encoding.UTF8;
                    client.Send(message);
                }
            }
            catch (Exception)
            {
                // An error report must never cause another error.
            }
        }

        private static string BuildSubject(Type source, Exception ex)
        {
            string text = "POLST Registry error";
            if (source != null)
            {
                text += " in " + source.FullName;
            }
            text += ": " + (ex == null ? "(no exception)" : ex.GetType().Name + " - " + ex.Message);

            // A subject may not hold line breaks.
            text = text.Replace("\r", " ").Replace("\n", " ");
            if (text.Length > MaxSubjectLength)
            {
                text = text.Substring(0, MaxSubjectLength);
            }
            return text;
        }

        private static string BuildBody(Type source, Exception ex)
        {
            StringBuilder body = new StringBuilder();
            body.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            body.AppendLine("Machine: " + Environment.MachineName);
            if (source != null)
            {
                body.AppendLine("Source: " + source.FullName);
            }

            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                string userName = null;
                if (context.User != null && context.User.Identity != null && context.User.Identity.IsAuthenticated)
                {
                    userName = context.User.Identity.Name;
                }
                body.AppendLine("User: " + (string.IsNullOrEmpty(userName) ? "(not signed in)" : userName));

                HttpRequest request = null;
                try
                {
                    request = context.Request;
                }
                catch (HttpException)
                {
                    // No request in this context (e.g. application start).
                }
                if (request != null)
                {
                    body.AppendLine("URL: " + request.HttpMethod + " " + request.Url);
                    if (request.UrlReferrer != null)
                    {
                        body.AppendLine("Referrer: " + request.UrlReferrer);
                    }
                }
            }

            body.AppendLine();
            body.AppendLine(ex == null ? "(no exception)" : ex.ToString());
            return body.ToString();
        }
    }
}
