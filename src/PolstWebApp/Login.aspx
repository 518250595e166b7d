<%@ Page Language="C#" %>
<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>POLST Registry - Sign In</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>POLST Registry</h2>
        <asp:Login ID="Login1" runat="server" DisplayRememberMe="false" TitleText="Sign in"
            FailureText="Your sign-in was not successful. Please try again." />
    </form>
</body>
</html>
