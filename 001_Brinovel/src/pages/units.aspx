<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="units.aspx.cs" Inherits="pages_units" %>
<%@ Register Src="~/userControls/units.ascx" TagPrefix="uc1" TagName="units" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:units runat="server" ID="uc_test" />
</asp:Content>
