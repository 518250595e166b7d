<%@ Application Inherits="PolstWebApp.Global" Language="C#" %>
