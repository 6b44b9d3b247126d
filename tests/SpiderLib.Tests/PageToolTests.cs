/*
 * Tests the page-level tools on their own: HtmlPage loading, parsing and saving against the local
 * Site, the queue of HttpDownloader with its start and complete events, and the link filters and
 * comparer on plain lists. LoadDocument comes in two forms. The form with a level argument also
 * fills the size and dates and follows a meta refresh. Each test loads a page before parsing it
 * and parses it before saving, and saved files go below the TempDir current folder.
 */
using System.Collections;
using System.IO;
using System.Threading;
using Xunit;

namespace SpiderLib.Tests
{
    public class PageToolTests
    {
        [Fact]
        public void LoadDocumentBothWaysAndFollowsMetaRefresh()
        {
            using (Site site = CrawlTests.MakeSite())
            {
                // A zero-delay meta refresh to page.htm. The levelled load is expected to move
                // baseUrl to page.htm, and Parse then reads that page's title.
                site.pages["refresh.htm"] = "<html><head><meta http-equiv=\"refresh\" content=\"0; url=page.htm\"></head></html>";
                HtmlPage plain = new HtmlPage(site.root + "page.htm");
                Assert.True(plain.LoadDocument());
                plain.Parse();
                Assert.Equal("Page", plain.title);

                HtmlPage withInfo = new HtmlPage(site.root + "index.htm");
                Assert.True(withInfo.LoadDocument(1));
                // fileSize equals the served body's length, and the bodies are ASCII, so
                // characters and UTF-8 bytes agree.
                Assert.Equal(((string)site.pages["index.htm"]).Length, withInfo.fileSize);
                Assert.NotNull(withInfo.lastUpdateDate);
                Assert.NotNull(withInfo.dlDate);

                HtmlPage refresh = new HtmlPage(site.root + "refresh.htm");
                Assert.True(refresh.LoadDocument(1));
                Assert.Equal(site.root + "page.htm", refresh.baseUrl);
                refresh.Parse();
                Assert.Equal("Page", refresh.title);

                // A 404 makes LoadDocument return false instead of throwing.
                Assert.False(new HtmlPage(site.root + "missing.htm").LoadDocument(1));
            }
        }

        [Fact]
        public void ParseThenDownloadPageAndFiles()
        {
            using (Site site = CrawlTests.MakeSite())
            using (new TempDir())
            {
                site.pages["news/a.htm"] = "<html><head><title>News database</title><base href=\"" + site.root + "\"></head>"
                    + "<body><script>var x = 1;</script><p>Hello <b>world</b></p>"
                    + "<a href=\"b.htm\">b</a> <a href=\"../page.htm\">up</a> <a href=\"http://other.example/\">o</a>"
                    + "<img src=\"../img.gif\"><img src=\"1.gif\"><img src=\"2.gif\"><img src=\"3.gif\">"
                    + "<a href=\"https://secure.example/x.htm\"></a><a href=\"/\"></a></body></html>";
                for (int i = 1; i <= 3; i++)
                    site.pages["news/" + i + ".gif"] = "GIF89a";
                HtmlPage page = new HtmlPage(site.root + "news/a.htm");
                Assert.True(page.LoadDocument(1));
                Assert.True(page.Parse());
                Assert.Equal("News database", page.title);
                // The script and title drop out of text. Trace: "Hello " + "world", then the link
                // texts b, up and o with the spaces between them, gives "Hello worldb up o", and
                // the empty links add nothing.
                Assert.Equal("Hello worldb up o", page.text);
                // savePos is site.folder followed by the URL path, relative to the current folder.
                Assert.Equal(site.folder + "/news/a.htm", page.savePos);
                Assert.Equal(site.root + "news/b.htm", ((LinkEle)page.links[1]).link);
                Assert.Equal(site.root + "page.htm", ((LinkEle)page.links[2]).link);
                // The https link is kept in its absolute form.
                Assert.Equal("https://secure.example/x.htm", ((LinkEle)page.links[4]).link);
                // ../img.gif resolves up to the site root.
                Assert.Equal(site.root + "img.gif", ((SrcEle)page.srcs[0]).src);

                page.DownloadPage();
                page.DownloadFiles();
                // savePos is relative, so this read goes through the TempDir current folder.
                string saved = File.ReadAllText(page.savePos);
                Assert.DoesNotContain("<base", saved);
                Assert.Contains("<title>News database</title>", saved);
                Assert.DoesNotContain("ChangeHere", saved);
                // The saved page sits two folders deep (site folder, then news), so its links
                // climb ../../ to the current folder. A link to a bare host root is saved as that
                // host's index.htm.
                Assert.Contains("href=\"../../" + site.folder + "/news/b.htm\"", saved);
                Assert.Contains("href=\"../../" + site.folder + "/page.htm\"", saved);
                Assert.Contains("href=\"../../other.example/index.htm\"", saved);
                Assert.Contains("src=\"../../" + site.folder + "/img.gif\"", saved);
                Assert.Equal("GIF89a", File.ReadAllText(Path.Combine(site.folder, "img.gif")));
                // Images are stored by their own URL path, so 3.gif lands under news beside the
                // page.
                Assert.True(File.Exists(Path.Combine(site.folder, "news", "3.gif")));
                Assert.True(new HtmlPage(site.root + "page.htm").LoadDocument(1));
            }
        }

        [Fact]
        public void HttpDownloaderCachesPagesAndPausesResumesStops()
        {
            using (Site site = CrawlTests.MakeSite())
            using (new TempDir())
            {
                // Each WaitOne consumes one signal, so every started/completed pair below belongs
                // to the task just added.
                AutoResetEvent started = new AutoResetEvent(false), completed = new AutoResetEvent(false);
                HttpDownloader downloader = new HttpDownloader();
                downloader.downloadStart += delegate { started.Set(); };
                downloader.downloadComplete += delegate { completed.Set(); };
                LinkEle link = new LinkEle();
                link.originlink = site.root + "page.htm";
                link.text = "Page";
                link.level = 1;
                downloader.AddTask(link);
                downloader.Start();
                Assert.True(started.WaitOne(5000));
                Assert.True(completed.WaitOne(5000));
                // After a task completes, source holds the body and state is back to waiting.
                Assert.Equal(site.pages["page.htm"], downloader.source);
                Assert.Equal(TaskState.waiting, downloader.state);
                // The cache file is named by the hash code of the URL string under bufferDir, and
                // it starts with a url= line.
                string cache = Path.Combine(HttpDownloader.bufferDir, link.originlink.GetHashCode() + ".html");
                Assert.StartsWith("url=" + link.originlink, File.ReadAllText(cache));

                LinkEle missing = new LinkEle();
                missing.originlink = site.root + "missing.htm";
                downloader.AddTask(missing);
                Assert.True(started.WaitOne(5000));
                Assert.True(completed.WaitOne(5000));
                // A 404 still raises both events but leaves state at error.
                Assert.Equal(TaskState.error, downloader.state);

                downloader.Pause();
                LinkEle next = new LinkEle();
                next.originlink = site.root + "index.htm";
                downloader.AddTask(next);
                // While paused, an added task completes nothing within 300 ms, and Resume then
                // lets the queued task run.
                Assert.False(completed.WaitOne(300));
                downloader.Resume();
                Assert.True(started.WaitOne(5000));
                Assert.True(completed.WaitOne(5000));
                Assert.Equal(site.pages["index.htm"], downloader.source);

                // After Stop, AddTask no longer starts a download.
                downloader.Stop();
                downloader.AddTask(link);
                Assert.False(started.WaitOne(300));
            }
        }

        [Fact]
        public void LinkFilterKeepsHtmlStationAndFolderLinks()
        {
            LinkFilter filter = new LinkFilter();
            ArrayList links = new ArrayList { "http://a.example/news/1.htm", "http://a.example/logo.gif", "http://a.example/news/", "http://b.example/x.aspx" };
            ArrayList html, other;
            // Pages, a folder URL and .aspx count as html, and the .gif goes to other.
            filter.FileterLinkByType(links, out html, out other);
            Assert.Equal(new ArrayList { "http://a.example/news/1.htm", "http://a.example/news/", "http://b.example/x.aspx" }, html);
            Assert.Equal(new ArrayList { "http://a.example/logo.gif" }, other);
            // FilterByStation keeps the links on host a.example and moves the rest to other.
            filter.FilterByStation(html, "a.example", out html, out other);
            Assert.Equal(new ArrayList { "http://a.example/news/1.htm", "http://a.example/news/" }, html);
            Assert.Equal(new ArrayList { "http://b.example/x.aspx" }, other);
            // GetLinksFromDir keeps links under the folder URL, the folder itself included, and
            // gives null for a null list.
            Assert.Equal(new ArrayList { "http://a.example/news/1.htm", "http://a.example/news/" }, filter.GetLinksFromDir(links, "http://a.example/news/"));
            Assert.Null(filter.GetLinksFromDir(null, "http://a.example/"));
        }

        static LinkEle Link(string originlink)
        {
            LinkEle link = new LinkEle();
            link.originlink = originlink;
            return link;
        }

        [Fact]
        public void InStationLinkFilterKeepsLinksThatStartAtTheStation()
        {
            LinkEle inside = Link("http://a.example/x.htm"), redirected = Link("http://r.example/?to=http://a.example/y.htm"), outside = Link("http://b.example/");
            // A link whose query holds a URL on the station is kept, and its originlink is
            // rewritten to that inner URL. The b.example link is dropped, and the kept elements
            // come back as the same objects in input order.
            ArrayList kept = new InStationLinkFilter("http://a.example/").FilterLink(new ArrayList { inside, redirected, outside });
            Assert.Equal(new ArrayList { inside, redirected }, kept);
            Assert.Equal("http://a.example/y.htm", redirected.originlink);
        }

        [Fact]
        public void LinkEleComparerSortsByLinkWithoutTrailingSlash()
        {
            ArrayList links = new ArrayList { Link("http://c.example/"), Link("http://a.example/b"), Link("http://a.example/") };
            // Sorting also strips a trailing slash from each originlink, so the elements are
            // changed as well as reordered.
            links.Sort(new LinkEleComparer());
            Assert.Equal(new[] { "http://a.example", "http://a.example/b", "http://c.example" },
                new[] { ((LinkEle)links[0]).originlink, ((LinkEle)links[1]).originlink, ((LinkEle)links[2]).originlink });
        }
    }
}
