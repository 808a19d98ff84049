/*
 * Checks variants.aspx and the toolbar on LOs in the shared site: the version list after saves,
 * which toolbar buttons each page shows and where they lead, and export of the newest version zip.
 * Save goes through the edit page and expects the redirect back to the view.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace testEditor.Tests
{
	[Collection("site")]
	public class VariantsTests
	{
		readonly Site site;
		public VariantsTests(Site site) { this.site = site; }

		string Import(Browser b)
		{
			string name = "var" + Guid.NewGuid().ToString("N").Substring(0, 8);
			b.Import(name, "lo.zip", Site.Zip(("index.htm", "<p>first</p>")));
			return name;
		}

		static void Save(Browser b, string lo, string summary, string change)
		{
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			b.Click("BtnSave", ("FCKeditor1", "<p>" + summary + "</p>"), ("TextBoxSummary", summary), ("changeType", change));
			Assert.Equal("/LOedit.aspx?title=" + lo + "&action=view", b.Location);
		}

		/// <summary>
		/// Names of the toolbar buttons in page order, taken from their ucToolbar$ form names.
		/// </summary>
		static string[] Buttons(string html) =>
			Regex.Matches(html, "name=\"ucToolbar\\$(\\w+)\"").Select(m => m.Groups[1].Value).ToArray();

		[Fact]
		public void VersionsAreListedNewestFirst()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			Save(b, lo, "small <b>fix</b>", "RadioBtnMinor");
			Save(b, lo, "new part", "RadioBtnMajor");
			b.Get("variants.aspx?title=" + lo + "&action=showvariants");
			// Captures for each row the date, the link, the summary and the change type.
			var rows = Regex.Matches(b.Html, "<tr><td>([^<]*)</td><td><a href=\"([^\"]*)\">" + lo + "</a></td><td>([^<]*)</td><td>([^<]*)</td></tr>");
			Assert.Equal(3, rows.Count);
			// Dates are expected as day/month/year without leading zeros, followed by a space.
			string today = DateTime.Now.Day + "/" + DateTime.Now.Month + "/" + DateTime.Now.Year + " ";
			// Rows come newest first, with the summaries HTML-encoded.
			string[] summaries = { "new part", "small &lt;b&gt;fix&lt;/b&gt;", "first version created" };
			// Only the newest row is marked as the current version, and the minor text keeps a
			// trailing space; the imported first version has no change text.
			string[] changes = { "major changes (current version)", "minor changes ", "" };
			for (int i = 0; i < 3; i++)
			{
				Assert.StartsWith(today, rows[i].Groups[1].Value);
				// Row i links to version 3 - i, so row 0 is version 3.
				Assert.Equal("LOedit.aspx?title=" + lo + "&action=view&var=" + (3 - i), rows[i].Groups[2].Value);
				Assert.Equal(summaries[i], rows[i].Groups[3].Value);
				Assert.Equal(changes[i], rows[i].Groups[4].Value);
			}
			// A copy of the log placed outside variants must not be listed through a title that
			// climbs out with ../.
			Directory.CreateDirectory(Path.Combine(site.Root, "out" + lo));
			File.Copy(Path.Combine(site.Root, "variants", lo, "changes.log"), Path.Combine(site.Root, "out" + lo, "changes.log"));
			b.Get("variants.aspx?title=../out" + lo + "&action=showvariants");
			Assert.DoesNotContain("<tr>", b.Html);
		}

		[Fact]
		public void ToolbarButtonsFollowTheAction()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			b.Get("LOedit.aspx?title=" + lo + "&action=view&var=1");
			Assert.Equal(new[] { "BtnEdit", "BtnVersions", "BtnExport", "BtnNew" }, Buttons(b.Html));
			b.Click("ucToolbar$BtnEdit");
			// Edit keeps the var parameter of the version being viewed.
			Assert.Equal("/LOedit.aspx?title=" + lo + "&action=edit&var=1", b.Location);
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			Assert.Equal(new[] { "BtnView", "BtnVersions", "BtnNew" }, Buttons(b.Html));
			string edit = b.Html;
			b.Click("ucToolbar$BtnView");
			Assert.Equal("/LOedit.aspx?title=" + lo + "&action=view", b.Location);
			b.Html = edit;
			b.Click("ucToolbar$BtnVersions");
			Assert.Equal("/variants.aspx?title=" + lo + "&action=showvariants", b.Location);
			// Location starts with a slash; Substring(1) makes it relative to the base address.
			b.Get(b.Location.Substring(1));
			Assert.Equal(new[] { "BtnView", "BtnExport", "BtnNew" }, Buttons(b.Html));
			b.Click("ucToolbar$BtnNew");
			Assert.Equal("/importPage.aspx", b.Location);
		}

		[Fact]
		public void ExportSendsTheLatestVersionZipOrSaysItIsMissing()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			b.Get("variants.aspx?title=" + lo + "&action=showvariants");
			b.Click("ucToolbar$BtnExport");
			// Right after import, with only the first version kept, export reports that the file
			// could not be found.
			Assert.Contains("could not be found", b.Html);
			Save(b, lo, "edited", "RadioBtnMinor");
			b.Get("LOedit.aspx?title=" + lo + "&action=view");
			b.Click("ucToolbar$BtnExport");
			// After one save, export sends the second version zip as an attachment named after the
			// LO.
			Assert.Equal("application/zip", b.Response.Content.Headers.ContentType.MediaType);
			Assert.Equal("attachment", b.Response.Content.Headers.ContentDisposition.DispositionType);
			Assert.Equal(lo + ".zip", b.Response.Content.Headers.ContentDisposition.FileName);
			Assert.Equal(File.ReadAllBytes(Path.Combine(site.Root, "variants", lo, lo + "_v2.zip")),
				b.Response.Content.ReadAsByteArrayAsync().Result);
		}
	}
}
