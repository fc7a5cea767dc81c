namespace Brinovel.Tests;

// The site builds, starts on an empty database and builds its own schema.
public class StartTests
{
    [Fact]
    public void AppCreatesSchemaOnFirstStart()
    {
        // The first request starts the app, which builds its schema. WaitForSchema waits for it to
        // finish.
        new Site().Get("Account/Login.aspx");
        Db.WaitForSchema();
        Assert.Equal(1L, Db.Scalar("select count(*) from users where username='admin'"));
        Assert.Equal(0L, Db.Scalar("select count(*) from hd_valid"));
    }

    [Fact]
    public void LoginPageRendersItsForm()
    {
        var page = new Site().Get("Account/Login.aspx");
        page.AssertNoError();
        page.NameOf("tbUserName");
        page.NameOf("tbPassword");
        // Fails if the button has no registration and no field.
        page.UniqueId("btnLogin");
    }
}
