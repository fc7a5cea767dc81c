<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_docs.aspx.cs" Inherits="pages_report_docs" %>
<%@ Register Src="~/userControls/docs_list.ascx" TagPrefix="uc1" TagName="docs_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:docs_list runat="server" ID="uc_test" />
 
</asp:Content>
