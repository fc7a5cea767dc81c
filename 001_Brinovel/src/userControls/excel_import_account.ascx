<%@ Control Language="C#" AutoEventWireup="true" CodeFile="excel_import_account.ascx.cs" Inherits="userControls_excel_import_account" %>
<p>الأعمدة: اسم الحساب، الحساب الرئيسي (رقمه أو اسمه، الافتراضي العملاء)، الهاتف، رصيد مدين، رصيد دائن، العنوان. السطر الأول عناوين.</p>
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ShowUploadButton="true" OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
    <UploadButton Text="رفع واستيراد" />
    <ClientSideEvents FileUploadComplete="function(s,e){ if (e.isValid) grid.PerformCallback('1'); }" />
</dx:ASPxUploadControl>
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="ملف نموذجي" OnCommand="ASPxButton1_Command" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id" OnCustomCallback="ASPxGridView1_CustomCallback">
    <Columns>
        <dx:GridViewDataTextColumn FieldName="f1" Caption="اسم الحساب" />
        <dx:GridViewDataTextColumn FieldName="f2" Caption="الحساب الرئيسي" />
        <dx:GridViewDataTextColumn FieldName="f3" Caption="الهاتف" />
        <dx:GridViewDataTextColumn FieldName="f4" Caption="مدين" />
        <dx:GridViewDataTextColumn FieldName="f5" Caption="دائن" />
        <dx:GridViewDataTextColumn FieldName="f6" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="error" Caption="الخطأ" />
    </Columns>
    <SettingsPager Mode="ShowAllRecords" />
    <ClientSideEvents EndCallback="function(s,e){ if (s.cpFailure) s.SetClientVisible(true); }" />
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, f1, f2, f3, f4, f5, f6, error from excel_log where user_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
