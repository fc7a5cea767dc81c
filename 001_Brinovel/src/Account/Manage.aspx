<%@ Page Title="إدارة الحساب" Language="C#" MasterPageFile="~/SiteLogin.Master" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>إدارة الحساب</h2>
    <p><%: Request.QueryString["m"] == "ChangePwdSuccess" ? "تم تغيير كلمة المرور." : Request.QueryString["m"] == "SetPwdSuccess" ? "تم تعيين كلمة المرور."
        : Request.QueryString["m"] == "AddPhoneNumberSuccess" ? "تم تأكيد رقم الجوال." : "" %></p>
    <a href="ChangePassword.aspx">تغيير كلمة المرور</a> | <a href="ManageLogins.aspx">تسجيلات الدخول</a>
</asp:Content>
