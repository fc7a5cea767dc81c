<%@ Control Language="C#" AutoEventWireup="true" CodeFile="backup_db.ascx.cs" Inherits="userControls_backup_db" %>
<div dir="rtl">
    <dx:ASPxButton ID="btn_save" runat="server" Text="تنزيل نسخة احتياطية" OnClick="btn_save_Click" />
    <p>استعادة نسخة احتياطية (تؤخذ نسخة من البيانات الحالية أولاً):</p>
    <dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ShowUploadButton="true" OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
        <UploadButton Text="استعادة" />
    </dx:ASPxUploadControl>
    <dx:ASPxLabel ID="result_out" runat="server" Text="" />
</div>
