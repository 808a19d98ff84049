/*
 * Imports zipped learning objects through importPage.aspx on the shared site, then checks what
 * lands on disk and in the page index. Each test draws a random name suffix, so tests sharing one
 * site root never meet each other's LOs.
 */
using System;
using System.IO;
using Xunit;

namespace testEditor.Tests
{
	[Collection("site")]
	public class ImportTests
	{
		readonly Site site;
		public ImportTests(Site site) { this.site = site; }

		/// <summary>
		/// A page whose code block would print 42 if it ran; the tests expect this raw text back,
		/// so .aspx files inside an LO are served without being run.
		/// </summary>
		internal const string Aspx = "<%@ Page Language=\"C#\" %><%= 6*7 %>";

		static byte[] Lo() => Site.Zip(("index.htm", "<html><body><img src=\"pics/a.gif\"></body></html>"),
			("pics/a.gif", "GIF89a"), ("sub/page.htm", "<p>sub</p>"), ("page.aspx", Aspx));

		[Fact]
		public void ImportWithTitleUnzipsKeepsFirstVersionAndLogsIt()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 8);
			var b = site.NewBrowser();
			b.Import("Imp " + id, "pack.zip", Lo());
			// The space in the title is expected as an underscore in the LO's folder and file
			// names.
			string name = "Imp_" + id;
			Assert.Contains("The file has been uploaded", b.Html);
			Assert.Contains("href=\"LOedit.aspx?title=" + name + "&amp;action=view\"", b.Html);
			Assert.Contains("pics/a.gif", File.ReadAllText(Path.Combine(site.Root, "UserFiles", name, "index.htm")));
			Assert.Equal("GIF89a", File.ReadAllText(Path.Combine(site.Root, "UserFiles", name, "pics", "a.gif")));
			Assert.Equal("<p>sub</p>", File.ReadAllText(Path.Combine(site.Root, "UserFiles", name, "sub", "page.htm")));
			// The first version zip must be the uploaded bytes unchanged, checked here by size.
			Assert.Equal(Lo().Length, new FileInfo(Path.Combine(site.Root, "variants", name, name + "_v1.zip")).Length);
			string[] log = File.ReadAllLines(Path.Combine(site.Root, "variants", name, "changes.log"));
			Assert.Single(log);
			// Each log line is tab separated. After its first field it holds the name, version,
			// summary, change type and client address.
			Assert.Equal(new[] { name, "1", "first version created", "noa", "127.0.0.1" }, log[0].Split('\t')[1..]);
			b.Get("UserFiles/" + name + "/page.aspx");
			Assert.Equal(Aspx, b.Html);
		}

		[Fact]
		public void ImportWithoutTitleNamesTheLoAfterTheZip()
		{
			string name = "nt" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var b = site.NewBrowser();
			b.Import("", name + ".zip", Lo());
			Assert.Contains("The file has been uploaded", b.Html);
			Assert.True(File.Exists(Path.Combine(site.Root, "UserFiles", name, "index.htm")));
			Assert.True(File.Exists(Path.Combine(site.Root, "variants", name, name + "_v1.zip")));
		}

		[Fact]
		public void ImportUnderATakenNameOrOutsideUserFilesIsRefused()
		{
			string name = "dup" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var b = site.NewBrowser();
			b.Import(name, "a.zip", Lo());
			string log = Path.Combine(site.Root, "variants", name, "changes.log");
			string before = File.ReadAllText(log);
			// A second import under the same name must be refused and must leave the log, the
			// versions and the unzipped page as they were.
			b.Import(name, "b.zip", Site.Zip(("index.htm", "other")));
			Assert.Contains("The LO with the same name \"" + name + "\" already exists", b.Html);
			Assert.DoesNotContain("The file has been uploaded", b.Html);
			Assert.Equal(before, File.ReadAllText(log));
			Assert.False(File.Exists(Path.Combine(site.Root, "variants", name, name + "_v2.zip")));
			Assert.Contains("pics/a.gif", File.ReadAllText(Path.Combine(site.Root, "UserFiles", name, "index.htm")));
			// A title starting with ../ is rejected, and nothing is created beside UserFiles in
			// the site root.
			b.Import("../" + name + "x", "c.zip", Lo());
			Assert.Contains("is not valid", b.Html);
			Assert.False(Directory.Exists(Path.Combine(site.Root, name + "x")));
		}

		[Fact]
		public void PageIndexListsLosAndLeavesOutSharedFolders()
		{
			string name = "idx" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var b = site.NewBrowser();
			b.Import(name, "a.zip", Lo());
			// Creates the Image, File and Flash folders that sit in UserFiles beside the LOs; the
			// index must not list them.
			foreach (string shared in new[] { "Image", "File", "Flash" })
				Directory.CreateDirectory(Path.Combine(site.Root, "UserFiles", shared));
			b.Get("pageIndex.aspx");
			Assert.Contains("<a href=\"LOedit.aspx?title=" + name + "&action=view\">" + name + "</a>", b.Html);
			foreach (string shared in new[] { "Image", "File", "Flash" })
				Assert.DoesNotContain("title=" + shared + "&", b.Html);
		}
	}
}
