<%@ Application Language="C#" %>
<%-- Test only: stands in for the larger site's sign-in page, and shows what the module left. --%>
<script runat="server">
    void Application_BeginRequest(object sender, EventArgs e)
    {
        string roles = Request.QueryString["ticket"];
        if (roles != null)
        {
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, "bob", DateTime.Now, DateTime.Now.AddHours(1), false, roles);
            Response.Write(FormsAuthentication.FormsCookieName + "=" + FormsAuthentication.Encrypt(ticket) + "\n");
            CompleteRequest();
        }
    }

    void Application_EndRequest(object sender, EventArgs e)
    {
        Response.Write("path=" + Request.Path + "\n");
        Response.Write("user=" + (Context.User == null ? "" : Context.User.Identity.Name) + "\n");
        foreach (string role in new string[] { "admin", "editor", "guest" })
        {
            Response.Write(role + "=" + (Context.User != null && Context.User.IsInRole(role)) + "\n");
        }
    }
</script>
