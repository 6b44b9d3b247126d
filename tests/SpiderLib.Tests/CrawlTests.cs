/*
 * Checks SpiderWorker crawling against the local Site that the tests serve. The Crawl helper
 * imports the start URLs into one LinkManager, runs the given number of SpiderWorker.Download
 * threads that share that LinkManager and one Reporter, and joins them all before the Reporter is
 * read. One test traces a depth-one instation crawl of the small site and the links rewritten in
 * the saved index page. The other gives two workers forty pages that share links, and no link may
 * fail. Each test runs inside a TempDir, so saved files land in a fresh current folder.
 */
using System.Collections;
using System.IO;
using System.Threading;
using Xunit;

namespace SpiderLib.Tests
{
    public class CrawlTests
    {
        /// <summary>
        /// Four resources: index links to page.htm, to an outside host, to a path the site lacks
        /// (which answers 404) and to an image, and page.htm links one level further to deep.htm.
        /// Other test classes reuse this site.
        /// </summary>
        internal static Site MakeSite()
        {
            Site site = new Site();
            site.pages["index.htm"] = "<html><head><title>Home</title></head><body><a href=\"page.htm\">Page</a> "
                + "<a href=\"http://other.example/x.htm\">Other</a> <a href=\"missing.htm\">Missing</a> <img src=\"img.gif\"></body></html>";
            site.pages["page.htm"] = "<html><head><title>Page</title></head><body><a href=\"deep.htm\">Deep</a></body></html>";
            site.pages["deep.htm"] = "<html><body>deep</body></html>";
            site.pages["img.gif"] = "GIF89a";
            return site;
        }

        /// <summary>
        /// Every worker shares the same TaskInformation, LinkManager and Reporter and gets its own
        /// InfoRecd. Joining each thread before returning leaves the Reporter lists complete when
        /// the caller reads them.
        /// </summary>
        static Reporter Crawl(ArrayList startUrls, int workers)
        {
            TaskInformation info = new TaskInformation();
            info.searchDepth = 1;
            info.searchType = "instation";
            LinkManager lm = new LinkManager(null);
            lm.ImportUrls(startUrls);
            Reporter rp = new Reporter();
            Thread[] threads = new Thread[workers];
            for (int i = 0; i < workers; i++)
            {
                threads[i] = new Thread(new SpiderWorker(info, lm, rp, new InfoRecd()).Download);
                threads[i].Start();
            }
            foreach (Thread t in threads)
                t.Join();
            return rp;
        }

        [Fact]
        public void DownloadSavesDepthOneAndReportsEachLink()
        {
            using (Site site = MakeSite())
            using (new TempDir())
            {
                Reporter rp = Crawl(new ArrayList { site.root + "index.htm" }, 1);
                // With one worker the order is the start page, then page.htm at depth one.
                // deep.htm is depth two and other.example is off the station, so neither is
                // finished nor failed, while missing.htm fails on its 404.
                Assert.Equal(new ArrayList { site.root + "index.htm", site.root + "page.htm" }, rp.finishedLinks);
                Assert.Equal(new ArrayList { site.root + "missing.htm" }, rp.failedLinks);
                string index = File.ReadAllText(Path.Combine(site.folder, "index.htm"));
                // Saved pages sit in site.folder (host and port joined), and links are rewritten
                // to climb one level and re-enter that folder.
                Assert.Contains("href=\"../" + site.folder + "/page.htm\"", index);
                Assert.Contains("src=\"../" + site.folder + "/img.gif\"", index);
                Assert.True(File.Exists(Path.Combine(site.folder, "img.gif")));
                Assert.True(File.Exists(Path.Combine(site.folder, "page.htm")));
                Assert.False(File.Exists(Path.Combine(site.folder, "deep.htm")));
                Assert.False(Directory.Exists("other.example"));
            }
        }

        [Fact]
        public void TwoWorkersAtOnceFailNothing()
        {
            using (Site site = MakeSite())
            using (new TempDir())
            {
                ArrayList urls = new ArrayList();
                // Every extra page points at the same page.htm and img.gif, so the two workers
                // race for the same links and files.
                for (int i = 0; i < 40; i++)
                {
                    site.pages["p" + i + ".htm"] = "<html><body><a href=\"page.htm\">p</a><img src=\"img.gif\"></body></html>";
                    urls.Add(site.root + "p" + i + ".htm");
                }
                Reporter rp = Crawl(urls, 2);
                Assert.Empty(rp.failedLinks);
                // 41 = forty start pages + page.htm counted once. As in the depth-one test,
                // img.gif is not among the finished links.
                Assert.Equal(41, rp.finishedLinks.Count);
            }
        }
    }
}
