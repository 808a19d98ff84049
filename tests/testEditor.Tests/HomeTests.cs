/*
 * Checks that the home page shows the toolkit title, links to the page index and to itself, and
 * the New toolbar button without Edit, and that posting New answers with a 302 redirect to
 * importPage.aspx.
 */
using Xunit;

namespace testEditor.Tests
{
	[Collection("site")]
	public class HomeTests
	{
		readonly Site site;
		public HomeTests(Site site) { this.site = site; }

		[Fact]
		public void HomePageShowsHeaderSidebarAndNewGoesToImport()
		{
			var b = site.NewBrowser();
			b.Get("default.aspx");
			Assert.Contains("Learning Object Editing Toolkit", b.Html);
			Assert.Contains("href=\"pageIndex.aspx\"", b.Html);
			Assert.Contains("href=\"default.aspx\"", b.Html);
			Assert.Contains("name=\"ucToolbar$BtnNew\"", b.Html);
			Assert.DoesNotContain("ucToolbar$BtnEdit", b.Html);
			b.Click("ucToolbar$BtnNew");
			Assert.Equal(302, (int)b.Response.StatusCode);
			Assert.EndsWith("importPage.aspx", b.Location);
		}
	}
}
