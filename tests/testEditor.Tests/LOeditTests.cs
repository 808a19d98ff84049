/*
 * Drives LOedit.aspx for LOs imported under random names. It covers the view page with its iframe
 * and metadata links, viewing an older version, the edit page with its lock file, saving,
 * cancelling and the lock button. Tests read and write the site's files directly, to set up locks
 * and to check saved pages, version zips and the change log.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace testEditor.Tests
{
	[Collection("site")]
	public class LOeditTests
	{
		readonly Site site;
		public LOeditTests(Site site) { this.site = site; }

		/// <summary>
		/// The default index page holds one relative picture and one relative embed, so edit and
		/// save can each be checked rewriting both.
		/// </summary>
		const string Page = "<html><body><img src=\"pics/a.gif\"><embed src=\"anim.swf\"></embed></body></html>";

		// imports a new LO through importPage and returns its name
		string Import(Browser b, params (string, string)[] entries)
		{
			string name = "lo" + Guid.NewGuid().ToString("N").Substring(0, 8);
			b.Import(name, "lo.zip", Site.Zip(entries.Length > 0 ? entries
				: new[] { ("index.htm", Page), ("pics/a.gif", "GIF89a"), ("imsmanifest.xml", "<manifest/>") }));
			Assert.Contains("The file has been uploaded", b.Html);
			return name;
		}

		string Lo(string name, params string[] parts) => Path.Combine(site.Root, "UserFiles", name, Path.Combine(parts));

		/// <summary>
		/// Pulls out the editor's textarea text and decodes it. The [^&lt;]* match works because
		/// the FCKeditor control HTML-encodes its value when it renders.
		/// </summary>
		static string Editor(string html) =>
			WebUtility.HtmlDecode(Regex.Match(html, "<textarea name=\"FCKeditor1\"[^>]*>([^<]*)</textarea>").Groups[1].Value);

		[Fact]
		public void ViewShowsTheIndexPageInAnIframeWithMetadataLinks()
		{
			var b = site.NewBrowser();
			// The index page sits in a subfolder here, and the iframe is expected to point at that
			// subfolder's index.htm.
			string lo = Import(b, ("content/index.htm", "<p>x</p>"), ("imsmanifest.xml", "<manifest/>"));
			b.Get("LOedit.aspx?title=" + lo + "&action=view");
			Assert.Contains("<iframe id=\"test_frame\" src=\"/UserFiles/" + lo + "/content/index.htm\"", b.Html);
			string manifest = "/UserFiles/" + lo + "/imsmanifest.xml";
			// The metadata link carries the manifest path both as fpath and as freturn. The
			// new-metadata link also names the first version and gives an empty relation.
			Assert.Matches("id=\"Hlmeta\" href=\"[^\"]*fpath=[^\"]*" + manifest + "&amp;freturn=[^\"]*" + manifest + "\" target=\"_blank\"", b.Html);
			Assert.Matches("id=\"Hlmetanew\" href=\"[^\"]*fpath=[^\"]*" + manifest + "&amp;freturn=[^\"]*" + manifest + "&amp;name=" + lo + "_v1&amp;relation=\" target=\"_blank\"", b.Html);
			Assert.DoesNotContain("FCKeditor1", b.Html);
		}

		[Fact]
		public void ViewWithoutManifestMissingTitleOrNoTitle()
		{
			var b = site.NewBrowser();
			string lo = Import(b, ("index.htm", "<p>x</p>"));
			b.Get("LOedit.aspx?title=" + lo + "&action=view");
			Assert.Contains("The metadata is missing", b.Html);
			Assert.DoesNotContain("metaeditor.example", b.Html);
			Assert.Contains("src=\"/UserFiles/" + lo + "/index.htm\"", b.Html);
			b.Get("LOedit.aspx?title=nosuchlo&action=view");
			Assert.Contains("does not exist", b.Html);
			Assert.DoesNotContain("<iframe", b.Html);
			b.Get("LOedit.aspx");
			// Without a title the page redirects to the home page.
			Assert.Equal("/default.aspx", b.Location);
		}

		[Fact]
		public void ViewVersionUnzipsItIntoTemlo()
		{
			var b = site.NewBrowser();
			string lo = Import(b, ("index.htm", Page), ("page.aspx", ImportTests.Aspx));
			// Overwrites the live page, so the version view must show the copy from the first
			// version zip, unpacked under variants/<lo>/templo/<lo>_v1.
			File.WriteAllText(Lo(lo, "index.htm"), "changed");
			b.Get("LOedit.aspx?title=" + lo + "&action=view&var=1");
			Assert.Contains("src=\"/variants/" + lo + "/templo/" + lo + "_v1/index.htm\"", b.Html);
			Assert.Equal(Page, File.ReadAllText(Path.Combine(site.Root, "variants", lo, "templo", lo + "_v1", "index.htm")));
			b.Get("variants/" + lo + "/templo/" + lo + "_v1/page.aspx");
			Assert.Equal(ImportTests.Aspx, b.Html);
		}

		[Fact]
		public void EditMakesPathsAbsoluteAndTakesTheLock()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			// Edit rewrites the relative src attributes to absolute /UserFiles/<lo>/ paths before
			// it hands the page to the editor.
			Assert.Equal("<html><body><img src=\"/UserFiles/" + lo + "/pics/a.gif\"><embed src=\"/UserFiles/" + lo + "/anim.swf\"></embed></body></html>", Editor(b.Html));
			// The lock file holds the editing client's address.
			Assert.Equal("127.0.0.1", File.ReadAllText(Lo(lo, "currentlo.lock")).Trim());
			Assert.Contains("window.setTimeout('alert(", b.Html);
			Assert.Contains("name=\"BtnSave\"", b.Html);
		}

		[Fact]
		public void AnotherAddressLockHoldsForFifteenMinutes()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			// A lock held by another address keeps this client out of edit mode.
			File.WriteAllText(Lo(lo, "currentlo.lock"), "10.0.0.9\n");
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			Assert.Contains("is being edited by somebody else", b.Html);
			Assert.DoesNotContain("FCKeditor1", b.Html);
			Assert.DoesNotContain("name=\"BtnSave\"", b.Html);
			// Once that lock's write time is 65 minutes old, the edit takes the lock over and
			// writes this client's address into it.
			File.SetLastWriteTime(Lo(lo, "currentlo.lock"), DateTime.Now.AddMinutes(-65));
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			Assert.Contains("name=\"BtnSave\"", b.Html);
			Assert.Equal("127.0.0.1", File.ReadAllText(Lo(lo, "currentlo.lock")).Trim());
		}

		[Fact]
		public void SaveNeedsSummaryChangeTypeAndTheLock()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			// Each failed save answers with a new page. The edit page is therefore put back into
			// Html before the next click, so that its hidden fields are posted again.
			string edit = b.Html;
			b.Click("BtnSave", ("FCKeditor1", "<p>new</p>"), ("changeType", "RadioBtnMinor"));
			Assert.Contains("Please enter a summary of the changes", b.Html);
			b.Html = edit;
			b.Click("BtnSave", ("FCKeditor1", "<p>new</p>"), ("TextBoxSummary", "sum"));
			Assert.Contains("Please choose minor or major changes", b.Html);
			b.Html = edit;
			// A lock taken by another address in the meantime blocks the save, even with a summary
			// and a change type given; the page, the version zips and the log stay untouched.
			File.WriteAllText(Lo(lo, "currentlo.lock"), "10.0.0.9\n");
			b.Click("BtnSave", ("FCKeditor1", "<p>new</p>"), ("TextBoxSummary", "sum"), ("changeType", "RadioBtnMinor"));
			Assert.Contains("is being edited by somebody else", b.Html);
			Assert.Equal("10.0.0.9", File.ReadAllText(Lo(lo, "currentlo.lock")).Trim());
			Assert.Equal(Page, File.ReadAllText(Lo(lo, "index.htm")));
			Assert.False(File.Exists(Path.Combine(site.Root, "variants", lo, lo + "_v2.zip")));
			Assert.Single(File.ReadAllLines(Path.Combine(site.Root, "variants", lo, "changes.log")));
		}

		[Fact]
		public void SaveWritesThePageBackKeepsAVersionAndLogsIt()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			Directory.CreateDirectory(Path.Combine(site.Root, "UserFiles", "Image"));
			File.WriteAllText(Path.Combine(site.Root, "UserFiles", "Image", "pic.gif"), "GIF89aPIC");
			File.WriteAllText(Path.Combine(site.Root, "outside.gif"), "GIF89aOUT");
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			string edit = b.Html;
			// Swaps the embed for three things: a picture from the shared Image folder, a path
			// that climbs out of UserFiles to the site root, and a relative flash file.
			string html = Editor(b.Html).Replace("<embed src=\"/UserFiles/" + lo + "/anim.swf\"></embed>", "<img src=\"/UserFiles/Image/pic.gif\"><img src=\"/UserFiles/Image/../../outside.gif\"><embed src=\"x.swf\"></embed>");
			b.Click("BtnSave", ("FCKeditor1", html), ("TextBoxSummary", "new picture"), ("changeType", "RadioBtnMajor"));
			Assert.Equal("/LOedit.aspx?title=" + lo + "&action=view", b.Location);
			string saved = File.ReadAllText(Lo(lo, "index.htm"));
			// Saving turns the LO's own absolute paths back into relative ones and cuts the other
			// pictures down to bare file names.
			Assert.StartsWith("<html><body><img src=\"pics/a.gif\"><img src=\"pic.gif\"><img src=\"outside.gif\"><object ", saved);
			// Only the shared picture is copied into the LO folder; the one reached through ../..
			// outside UserFiles is not.
			Assert.False(File.Exists(Lo(lo, "outside.gif")));
			// The embed ends up wrapped in an object element whose movie parameter repeats its
			// src.
			Assert.EndsWith("<param name=\"movie\" value=\"x.swf\" /><embed src=\"x.swf\"></embed></object></body></html>", saved);
			Assert.Equal("GIF89aPIC", File.ReadAllText(Lo(lo, "pic.gif")));
			// A successful save removes the lock, keeps the new version as the second zip and logs
			// the summary with major as its change type.
			Assert.False(File.Exists(Lo(lo, "currentlo.lock")));
			Assert.True(File.Exists(Path.Combine(site.Root, "variants", lo, lo + "_v2.zip")));
			string[] log = File.ReadAllLines(Path.Combine(site.Root, "variants", lo, "changes.log"));
			Assert.Equal(new[] { lo, "2", "new picture", "major", "127.0.0.1" }, log[1].Split('\t')[1..]);
			// a save after the session has ended still keeps the next version
			var later = site.NewBrowser();
			// A new browser has no session cookie. Setting Url and Html by hand lets it post the
			// old edit form.
			later.Url = "LOedit.aspx?title=" + lo + "&action=edit";
			later.Html = edit;
			later.Click("BtnSave", ("FCKeditor1", "<p>later</p>"), ("TextBoxSummary", "later"), ("changeType", "RadioBtnMinor"));
			Assert.True(File.Exists(Path.Combine(site.Root, "variants", lo, lo + "_v3.zip")));
			Assert.Equal("3", File.ReadAllLines(Path.Combine(site.Root, "variants", lo, "changes.log"))[2].Split('\t')[2]);
		}

		[Fact]
		public void CancelDropsTheLockAndGoesBackToTheView()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			Assert.True(File.Exists(Lo(lo, "currentlo.lock")));
			b.Click("BtnCancel", ("FCKeditor1", "<p>dropped</p>"));
			Assert.Equal("/LOedit.aspx?title=" + lo + "&action=view", b.Location);
			Assert.False(File.Exists(Lo(lo, "currentlo.lock")));
			Assert.Equal(Page, File.ReadAllText(Lo(lo, "index.htm")));
		}

		[Fact]
		public void LockButtonKeepsCreatesOrTakesOverTheLock()
		{
			var b = site.NewBrowser();
			string lo = Import(b);
			b.Get("LOedit.aspx?title=" + lo + "&action=edit");
			string edit = b.Html;
			// An image button posts its click as .x and .y coordinates; Click adds the .x field by
			// itself.
			b.Click("ImgBtnLock.x", ("ImgBtnLock.y", "1"));
			Assert.Equal("127.0.0.1", File.ReadAllText(Lo(lo, "currentlo.lock")).Trim());
			// The lock button leaves the lock's write time more than ten minutes ahead of now.
			Assert.True(File.GetLastWriteTime(Lo(lo, "currentlo.lock")) > DateTime.Now.AddMinutes(10));
			// With the lock gone, the button creates it again and the page schedules an alert.
			File.Delete(Lo(lo, "currentlo.lock"));
			b.Html = edit;
			b.Click("ImgBtnLock.x", ("ImgBtnLock.y", "1"));
			Assert.Equal("127.0.0.1", File.ReadAllText(Lo(lo, "currentlo.lock")).Trim());
			Assert.Contains("window.setTimeout('alert(", b.Html);
			// A foreign lock aged 65 minutes is taken over by the button.
			File.WriteAllText(Lo(lo, "currentlo.lock"), "10.0.0.9\n");
			File.SetLastWriteTime(Lo(lo, "currentlo.lock"), DateTime.Now.AddMinutes(-65));
			b.Html = edit;
			b.Click("ImgBtnLock.x", ("ImgBtnLock.y", "1"));
			Assert.Equal("127.0.0.1", File.ReadAllText(Lo(lo, "currentlo.lock")).Trim());
		}
	}
}
