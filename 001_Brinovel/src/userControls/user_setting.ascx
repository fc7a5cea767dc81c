<%@ Control Language="C#" AutoEventWireup="true" CodeFile="user_setting.ascx.cs" Inherits="userControls_user_setting" %>
<%@ Register Src="~/userControls/comp_branch.ascx" TagPrefix="uc1" TagName="comp_branch" %>
<%@ Register Src="~/userControls/roles.ascx" TagPrefix="uc1" TagName="roles" %>
<%@ Register Src="~/userControls/users.ascx" TagPrefix="uc1" TagName="users" %>
<dx:ASPxPageControl ID="ASPxPageControl1" runat="server" RightToLeft="True">
    <TabPages>
        <dx:TabPage Text="الشركات والفروع"><ContentCollection><dx:ContentControl runat="server"><uc1:comp_branch runat="server" ID="comp_branch" /></dx:ContentControl></ContentCollection></dx:TabPage>
        <dx:TabPage Text="الأدوار والصلاحيات"><ContentCollection><dx:ContentControl runat="server"><uc1:roles runat="server" ID="roles" /></dx:ContentControl></ContentCollection></dx:TabPage>
        <dx:TabPage Text="المستخدمون"><ContentCollection><dx:ContentControl runat="server"><uc1:users runat="server" ID="users" /></dx:ContentControl></ContentCollection></dx:TabPage>
    </TabPages>
</dx:ASPxPageControl>
