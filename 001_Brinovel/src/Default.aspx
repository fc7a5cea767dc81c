<%@ Page Title="الرئيسية" Language="C#" MasterPageFile="~/main.master" AutoEventWireup="true" CodeFile="Default.aspx.cs" Inherits="_Default" %>

<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <h2>الدعم الفني</h2>
    <dx:ASPxLabel ID="ASPxLabel1" runat="server" EncodeHtml="true" Style="white-space: pre-line" />
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" SelectCommand="select name from companies" />
</asp:Content>
