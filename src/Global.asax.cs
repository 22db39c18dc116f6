/*
 * The application class; its start handler runs no code when the application starts.
 */
using System;
using System.Web;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;

namespace webCalcularRecebimentoVALVAREX
{
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
        }
    }
}
