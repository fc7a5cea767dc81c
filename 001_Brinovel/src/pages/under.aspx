<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="under.aspx.cs" Inherits="pages_under" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <h2>هذه الشاشة قيد الإنشاء</h2>
</asp:Content>
