<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_inv.aspx.cs" Inherits="pages_add_inv" %>



<%@ Register Src="~/userControls/inv_edit.ascx" TagPrefix="uc1" TagName="inv_edit" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
     <uc1:inv_edit runat="server" ID="uc_test"  />
 
</asp:Content>
