<%@ Control Language="C#" AutoEventWireup="true" CodeFile="OpenAuthProviders.ascx.cs" Inherits="OpenAuthProviders" %>
<% foreach (string provider in GetProviderNames()) { %>
    <button type="submit" class="btn" name="provider" value="<%: provider %>"><%: provider %></button>
<% } %>
