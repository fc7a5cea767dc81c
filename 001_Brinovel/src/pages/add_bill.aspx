<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_bill.aspx.cs" Inherits="pages_add_bill" %>



<%@ Register Src="~/userControls/bill_edit.ascx" TagPrefix="uc1" TagName="bill_edit" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:bill_edit runat="server" ID="uc_test"  />
</asp:Content>
