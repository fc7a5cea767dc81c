<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_inv_check.aspx.cs" Inherits="pages_add_inv_check" %>



<%@ Register Src="~/userControls/inv_check_edit.ascx" TagPrefix="uc1" TagName="inv_check_edit" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:inv_check_edit runat="server" ID="uc_test"  />
</asp:Content>
