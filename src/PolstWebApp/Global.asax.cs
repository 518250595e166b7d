/*
 * Application-wide setup and shared constants: at start it maps the default Web API route and
 * stores a confidentiality notice in application state for the whole app. The other application
 * and session events are present but do nothing.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Routing;


namespace PolstWebApp
{
    public class Global : HttpApplication
    {
        /// <summary>
        /// Shared message and role-name constants, public so other code can refer to them through
        /// Global.
        /// </summary>
        public const string _GenericExceptionMsg = "An unknown error occurred processing your request";
        public const string _GenericSuccessMsg = "Success";
        public const string _StandardJsonErrorMessage = "An error occurred processing your request";
        public const string _EPolstUserRole = "EPolst User";

        protected void Application_Start(object sender, EventArgs e)
        {
            // Requests to api/{controller}/{id} go to Web API controllers; id may be left off, so
            // api/{controller} also matches.
            RouteTable.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
            // Stored once at start in application state, so every session and request reads the
            // same text.
            Application["confStatement"] =
                "The information contained in this document is confidential and protected by law. This information is intended only for the person or business named on this document. If you are not the intended recipient and share or copy the information, you are breaking the law. If you have received this document by mistake, please notify the sender of the document by telephone number, or e-mail address listed and destroy the original.";
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }
    }
}
