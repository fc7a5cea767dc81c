<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="backup_db.aspx.cs" Inherits="pages_backup_db" %>
<%@ Register Src="~/userControls/backup_db.ascx" TagPrefix="uc1" TagName="backup_db" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:backup_db runat="server" ID="uc_test" />
</asp:Content>
