<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="item_price.aspx.cs" Inherits="pages_item_price" %>



<%@ Register Src="~/userControls/item_price.ascx" TagPrefix="uc1" TagName="item_price" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:item_price runat="server" ID="uc_test" />
 
</asp:Content>
