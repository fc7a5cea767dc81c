using System.Net;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Npgsql;

namespace Brinovel.Tests;

// A browser session against the running site: pages, form posts and postbacks with the page's own fields.
public class Site
{
    public static readonly string Url = Environment.GetEnvironmentVariable("BRINOVEL_URL") ?? "http://127.0.0.1:8080/";
    public static readonly string Database = Environment.GetEnvironmentVariable("BRINOVEL_DB") ?? "brinovel";
    private readonly HttpClient client;

    public Site(bool mobile = false)
    {
        // One client per Site: the cookie container keeps the login, so each Site is a separate
        // signed-in session.
        client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true })
            { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(5) };
        client.DefaultRequestHeaders.UserAgent.ParseAdd(mobile
            ? "Mozilla/5.0 (iPhone; CPU iPhone OS 16_0 like Mac OS X) AppleWebKit/605.1.15 Mobile/15E148"
            : "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 Chrome/120.0 Safari/537.36");
    }

    public Page Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, path));

    // Posts the page's form back as a browser would: its fields, with `fields` changed and the event target set.
    public Page PostBack(Page page, string target, string argument = "", IDictionary<string, string> fields = null)
    {
        var form = page.Fields();
        // Set after Fields() so they replace the page's own hidden values. `fields` goes in last
        // and can override these too.
        form["__EVENTTARGET"] = target;
        form["__EVENTARGUMENT"] = argument;
        if (fields != null)
            foreach (var field in fields) form[field.Key] = field.Value;
        return Post(page, form);
    }

    // Clicks a button (ASPxButton posts back to itself with an empty argument).
    public Page Click(Page page, string id, IDictionary<string, string> fields = null) => PostBack(page, page.UniqueId(id), "", fields);

    public Page Post(Page page, Dictionary<string, string> form)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, page.FormAction) { Content = new FormUrlEncodedContent(form) };
        return Send(request);
    }

    // Posts the page's form as multipart with a file in the upload control's field, as the browser's Upload() does.
    public Page Upload(Page page, string id, string fileName, byte[] data)
    {
        var form = page.Fields();
        form["__EVENTTARGET"] = page.UniqueId(id);
        form["__EVENTARGUMENT"] = "UPLOAD";
        var content = new MultipartFormDataContent();
        foreach (var field in form) content.Add(new StringContent(field.Value), field.Key);
        // The file part goes after the page's fields, under the control's UniqueID, with the file
        // name.
        content.Add(new ByteArrayContent(data), page.UniqueId(id), fileName);
        return Send(new HttpRequestMessage(HttpMethod.Post, page.FormAction) { Content = content });
    }

    // Calls a page method (PageMethods.X in the page script): a JSON post to page.aspx/X; returns its result "d".
    public System.Text.Json.JsonElement PageMethod(string page, string method, object args)
    {
        var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(args), System.Text.Encoding.UTF8, "application/json");
        // Sent directly rather than through Send, because the answer is JSON and not a page. The
        // body goes into the assert message so a failure shows the server's error.
        var response = client.Send(new HttpRequestMessage(HttpMethod.Post, page + "/" + method) { Content = content });
        string body = response.Content.ReadAsStringAsync().Result;
        Assert.True(response.StatusCode == HttpStatusCode.OK, body);
        return System.Text.Json.JsonDocument.Parse(body).RootElement.GetProperty("d");
    }

    public Page Login(string user = "admin", string password = "admin")
    {
        var page = Get("Account/Login.aspx");
        return Click(page, "btnLogin", new Dictionary<string, string>
            { [page.NameOf("tbUserName")] = user, [page.NameOf("tbPassword")] = password });
    }

    private Page Send(HttpRequestMessage request)
    {
        var response = client.Send(request);
        // Both reads work because HttpClient.Send buffers the whole body by default. The Uri is
        // the one after redirects, so a save that redirects shows up as the target page's path.
        return new Page(response.RequestMessage.RequestUri, (int)response.StatusCode, response.Content.ReadAsStringAsync().Result,
            response.Content.Headers.ContentType?.MediaType, response.Content.ReadAsByteArrayAsync().Result);
    }
}

public class Page
{
    public Page(Uri uri, int status, string html, string contentType, byte[] body)
    {
        Uri = uri; Status = status; Html = html; ContentType = contentType; Body = body;
        Document = new HtmlParser().ParseDocument(html);
    }

    public Uri Uri { get; }
    public int Status { get; }
    public string Html { get; }
    public string ContentType { get; }
    public byte[] Body { get; }
    public IHtmlDocument Document { get; }

    public string FormAction
    {
        get
        {
            var form = Document.Forms.FirstOrDefault();
            var action = form?.GetAttribute("action");
            // An empty action posts back to the page's own path and query. The attribute is
            // HTML-decoded because an encoded query such as "&amp;" would otherwise reach the
            // server as it stands.
            return new Uri(Uri, string.IsNullOrEmpty(action) ? Uri.PathAndQuery : WebUtility.HtmlDecode(action)).ToString();
        }
    }

    // The name of the form field whose id or name ends with the control's id.
    public string NameOf(string id)
    {
        // The first match in document order wins, so an id that is the end of a longer id can
        // match that field.
        var element = Document.QuerySelectorAll("input,select,textarea,button")
            .FirstOrDefault(e => (e.Id ?? "").EndsWith(id) || (e.GetAttribute("name") ?? "").EndsWith(id));
        Assert.True(element != null, $"no field {id} on {Uri}");
        return element.GetAttribute("name");
    }

    // The UniqueID (postback target) of a control, from the client object registration dx.c("Kind","clientId",..,{"uid":..}).
    public string UniqueId(string id)
    {
        // Group 1 is the client id and group 2 the uid. A prefixed client id matches through its
        // "_" + id suffix. Controls with no registration fall back to NameOf, which fails the test
        // if the field is absent too.
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(Html,
            "dx\\.c\\(\"\\w+\",\"([^\"]*)\",\"[^\"]*\",\\{\"uid\":\"([^\"]*)\""))
            if (m.Groups[1].Value == id || m.Groups[1].Value.EndsWith("_" + id)) return m.Groups[2].Value;
        return NameOf(id);
    }

    public string Value(string name) => Fields().TryGetValue(name, out var v) ? v : null;

    // A batch grid cell's raw value: the input of an unchanged cell is named only once the client changes it.
    public string Cell(string name) => Document.QuerySelectorAll("input")
        .FirstOrDefault(e => (e.GetAttribute("name") ?? e.GetAttribute("data-name")) == name)?.GetAttribute("value");

    public Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        foreach (var element in Document.QuerySelectorAll("form input, form select, form textarea"))
        {
            var name = element.GetAttribute("name");
            // Unnamed and disabled fields are left out, as a browser leaves them out of a post.
            if (string.IsNullOrEmpty(name) || element.HasAttribute("disabled")) continue;
            switch (element)
            {
                case IHtmlInputElement input when input.Type is "checkbox" or "radio":
                    // An unchecked box is absent rather than empty, so Value returns null for it.
                    if (input.IsChecked) fields[name] = input.Value;
                    break;
                // Buttons are never sent. The postback names its source through __EVENTTARGET
                // instead.
                case IHtmlInputElement input when input.Type is "submit" or "button" or "image" or "file" or "reset":
                    break;
                case IHtmlInputElement input:
                    fields[name] = input.Value;
                    break;
                case IHtmlSelectElement select:
                    // With nothing marked selected, the first option is sent, as a browser does.
                    // An empty select sends nothing.
                    var option = select.SelectedOptions.FirstOrDefault() ?? select.Options.FirstOrDefault();
                    if (option != null) fields[name] = option.Value;
                    break;
                case IHtmlTextAreaElement area:
                    fields[name] = area.Value;
                    break;
            }
        }
        return fields;
    }

    public bool Contains(string text) => Html.Contains(text);

    public void AssertNoError()
    {
        Assert.True(Status == 200, $"{Uri} answered {Status}: {Text()}");
        Assert.DoesNotContain("Compilation Error", Html);
        Assert.DoesNotContain("Server Error in", Html);
        Assert.DoesNotContain("Error 500", Html);
    }

    /// <summary>
    /// The raw HTML stands in for responses that have no body element.
    /// </summary>
    public string Text() => Document.Body?.TextContent ?? Html;
}

// Direct access to the instance's database, for checks and for data the save code would have written.
public static class Db
{
    /// <summary>
    /// Same database name as Site, so checks read what the running site writes.
    /// </summary>
    private static readonly string connection = $"Host=127.0.0.1;Database={Site.Database};Username=brinovel;Password=brinovel";

    public static object Scalar(string sql)
    {
        using var conn = new NpgsqlConnection(connection);
        conn.Open();
        using var command = new NpgsqlCommand(sql, conn);
        var value = command.ExecuteScalar();
        // A null database value comes back as null, not DBNull. Counts come back as long, which is
        // why callers compare with 0L.
        return value is DBNull ? null : value;
    }

    public static int Exec(string sql)
    {
        using var conn = new NpgsqlConnection(connection);
        conn.Open();
        using var command = new NpgsqlCommand(sql, conn);
        return command.ExecuteNonQuery();
    }

    // A user (password "pw") of a branch and company, with a new role of its name holding the page privileges
    // that `privileges` picks (a condition on page_privilege); returns the role's id. DropUser removes both.
    public static int User(string name, string privileges, int branch = 1, int company = 1)
    {
        int role = Convert.ToInt32(Scalar($"insert into roles(name) values('{name}') returning id"));
        // `privileges` is a raw SQL condition; "true" grants every page privilege.
        Exec($"insert into role_privilege(role_id,page_priv_id) select {role},id from page_privilege where {privileges}");
        Exec($"insert into users(username,pw,name,br_id,comp_id,role_id) values('{name}','pw','{name}',{branch},{company},{role})");
        return role;
    }

    /// <summary>
    /// The user row refers to the role, so it and the role's privileges are deleted before the
    /// role.
    /// </summary>
    public static void DropUser(string name, int role) =>
        Exec($"delete from users where username='{name}'; delete from role_privilege where role_id={role}; delete from roles where id={role}");

    // Waits until no query of the app runs for a while: pages start background work (stock and cost
    // rebuilds) that would otherwise change the data a following report reads.
    public static void WaitIdle()
    {
        int quiet = 0;
        for (int i = 0; i < 600 && quiet < 15; i++)
        {
            // count(*) is bigint, so only a boxed long 0 counts as idle. Any active query resets
            // the run. The test's own connection is excluded by pid. With 15 quiet polls of 100 ms
            // needed, it returns after about 1.5 s of silence, or silently after 600 polls (about
            // a minute).
            quiet = Scalar("select count(*) from pg_stat_activity where datname=current_database() and state='active' and pid<>pg_backend_pid()") is 0L ? quiet + 1 : 0;
            Thread.Sleep(100);
        }
    }

    // Waits until the app has built its schema (the app_ver row is the last statement it runs).
    public static void WaitForSchema()
    {
        for (int i = 0; i < 240; i++)
        {
            // The query throws until the table exists, so a PostgresException here means not ready
            // yet. There are 240 polls of 500 ms, about two minutes, before the test fails.
            try { if (Scalar("select count(*) from app_ver where name='1.10000'") is long n && n > 0) return; }
            catch (PostgresException) { }
            Thread.Sleep(500);
        }
        Assert.Fail("the schema was not created");
    }
}
