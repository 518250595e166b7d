<%@ Page Language="C#" %>
<% Response.Redirect(System.Web.Security.FormsAuthentication.DefaultUrl); %>
