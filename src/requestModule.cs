/*
 * An ASP.NET HTTP module that blocks requests when a license check fails and attaches roles from
 * the forms ticket to the user. Init runs the check once, hooks BeginRequest and
 * AuthenticateRequest, and starts a repeating hourly timer that reruns the check. The static
 * isRegister flag is shared by every module instance and written from timer threads. BeginRequest
 * reads it.
 */
using System;
using System.Web;
using System.Web.Security;
using RegisterUtil;
using System.Threading;
using System.Timers; 
namespace sysBase
{
    public class requestModule : IHttpModule
    {
        private HttpApplication _application;
        static Object locker = new Object();
        /// <summary>
        /// Starts true, and each Init call and timer tick overwrites it.
        /// </summary>
        private static bool isRegister = true;
        /// <summary>
        /// Timer interval in milliseconds: 3600000 ms is one hour.
        /// </summary>
        private const double HourSpan = 3600000;
        public void Dispose()
        {
        }


        public void Init(HttpApplication context)
        {
            RegisterHelper rh = new RegisterHelper(AppDomain.CurrentDomain.BaseDirectory);
            requestModule.isRegister = rh.CheckLience();
            context.BeginRequest +=new EventHandler(context_BeginRequest);
            _application = context;
            _application.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
            //设置定时执行

            System.Timers.Timer myTimer = new System.Timers.Timer(HourSpan);

            myTimer.Elapsed += new ElapsedEventHandler(myTimer_Elapsed);

            myTimer.Enabled = true;

            myTimer.AutoReset = true;  //false:执行一次就停止，true：会持续执行
        }
        void context_AuthenticateRequest(object sender,EventArgs e)
        {
            HttpContext context = _application.Context;
            if (context.Request.IsAuthenticated)
            {
                // The cast requires forms authentication, so the identity must be a FormsIdentity.
                FormsIdentity id = (FormsIdentity)context.User.Identity;
                FormsAuthenticationTicket ticket = id.Ticket;

                // Get the stored user-data, in this case our roles
                string userData = ticket.UserData;
                // Roles are comma-separated, so "Admin,Editor" yields two roles, while an empty
                // UserData yields one empty role.
                string[]  roles= userData.Split(',');

                context.User = new System.Security.Principal.GenericPrincipal(id, roles);
            }
        }
        void context_BeginRequest(object sender,EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;
            if (!isRegister)
            {

                // This rewrites the path inside the same request and does not redirect the client.
                context.RewritePath("/NotRegister.aspx");
            }
        }
        private void myTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // The lock serializes overlapping ticks, and any exception is swallowed, so the flag
            // keeps its previous value.
            lock (requestModule.locker)
                    {
                try {
                        RunTheTask();
                    }
                    catch (Exception)
                    {
                    }
                    }



        }

        private void RunTheTask()
        {

            RegisterHelper rh = new RegisterHelper(AppDomain.CurrentDomain.BaseDirectory);
            requestModule.isRegister = rh.CheckLience();

        }
    }
}
