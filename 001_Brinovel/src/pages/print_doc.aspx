<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_doc.aspx.cs" Inherits="pages_print_doc" %>
<%@ Register Src="~/userControls/doc_print.ascx" TagPrefix="uc1" TagName="doc_print" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:doc_print runat="server" ID="uc_test" />
</asp:Content>
