<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="items.aspx.cs" Inherits="pages_items" %>



<%@ Register Src="~/userControls/items.ascx" TagPrefix="uc1" TagName="items" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:items runat="server" ID="uc_test" />
 
</asp:Content>
