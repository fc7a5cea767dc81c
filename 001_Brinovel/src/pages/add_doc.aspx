<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_doc.aspx.cs" Inherits="pages_add_doc" %>
<%@ Register Src="~/userControls/transactions/doc_in.ascx" TagPrefix="uc1" TagName="doc_in" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:doc_in runat="server" ID="uc_test" />
</asp:Content>
