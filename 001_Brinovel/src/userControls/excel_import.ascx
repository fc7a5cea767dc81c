<%@ Control Language="C#" AutoEventWireup="true" CodeFile="excel_import.ascx.cs" Inherits="userControls_excel_import" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, f1, f2, f3, f4, f5, f6, f7, f8, error from excel_log where user_id=? and error is not null order by id">
    <SelectParameters><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<p>استيراد الأصناف من ملف Excel: الأعمدة بالترتيب اسم الصنف، الباركود، كمية أول المدة، تكلفة الوحدة، الوحدة، نوع الصنف، سعر البيع، ملاحظات (الصف الأول للعناوين).</p>
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="تحميل نموذج الملف" OnCommand="ASPxButton1_Command" />
<dx:ASPxUploadControl ID="ASPxUploadControl2" runat="server" ShowUploadButton="true" OnFileUploadComplete="ASPxUploadControl2_FileUploadComplete">
    <ValidationSettings AllowedFileExtensions=".xlsx,.xls" />
    <ClientSideEvents FileUploadComplete="function(s,e){ if (e.isValid) grid.PerformCallback('1'); }" />
</dx:ASPxUploadControl>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id" OnCustomCallback="ASPxGridView1_CustomCallback">
    <ClientSideEvents EndCallback="function(s,e){ if (s.cpFailure) s.SetClientVisible(true); }" />
    <Columns>
        <dx:GridViewDataTextColumn FieldName="error" Caption="الخطأ" />
        <dx:GridViewDataTextColumn FieldName="f1" Caption="اسم الصنف" />
        <dx:GridViewDataTextColumn FieldName="f2" Caption="الباركود" />
        <dx:GridViewDataTextColumn FieldName="f3" Caption="الكمية" />
        <dx:GridViewDataTextColumn FieldName="f4" Caption="التكلفة" />
        <dx:GridViewDataTextColumn FieldName="f5" Caption="الوحدة" />
        <dx:GridViewDataTextColumn FieldName="f6" Caption="النوع" />
        <dx:GridViewDataTextColumn FieldName="f7" Caption="سعر البيع" />
        <dx:GridViewDataTextColumn FieldName="f8" Caption="ملاحظات" />
    </Columns>
    <SettingsPager Mode="ShowAllRecords" />
</dx:ASPxGridView>
