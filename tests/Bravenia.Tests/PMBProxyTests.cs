/*
 * Checks PMBWrapper.GetAllContentLabelNames against PMB/labels.txt under BRAVENIA_HOST_DIR. Each
 * line of that file is a path followed by tab-separated labels. The method returns a map from each
 * label to the paths that carry it, and fills the caller's dictionary with each path's labels. The
 * environment variable and the temp folder are removed in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PMBProxy;
using Xunit;

namespace Bravenia.Tests
{
    public class PMBProxyTests
    {
        [Fact]
        public void LabelsOfEachFileAreIndexedByLabel()
        {
            string host = Path.Combine(Path.GetTempPath(), "pmb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(host, "PMB"));
            File.WriteAllLines(Path.Combine(host, "PMB", "labels.txt"), new[]
            {
                "C:\\Photos\\a.jpg\tFamily\tTrip",
                "C:\\Photos\\b.jpg\tTrip",
                "C:\\Photos\\c.jpg",
            });
            Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", host);
            try
            {
                // B.JPG differs in case from the file's b.jpg yet gets its label, and the result
                // keeps the caller's spelling, as the Trip assertion shows.
                ArrayList files = new ArrayList { "C:\\Photos\\a.jpg", "c:\\photos\\B.JPG", "C:\\Photos\\c.jpg", "C:\\Photos\\d.jpg" };
                Dictionary<string, ArrayList> pathLabels = new Dictionary<string, ArrayList>();
                Dictionary<string, ArrayList> labelPaths;
                using (PMBWrapper wrapper = new PMBWrapper())
                    labelPaths = wrapper.GetAllContentLabelNames(files, pathLabels);

                Assert.Equal(new object[] { "C:\\Photos\\a.jpg" }, labelPaths["Family"].ToArray());
                Assert.Equal(new object[] { "C:\\Photos\\a.jpg", "c:\\photos\\B.JPG" }, labelPaths["Trip"].ToArray());
                // c.jpg has a line with no labels, so it gets an empty list; d.jpg has no line, so
                // it gets a null entry.
                Assert.Empty(pathLabels["C:\\Photos\\c.jpg"]);
                Assert.Null(pathLabels["C:\\Photos\\d.jpg"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("BRAVENIA_HOST_DIR", null);
                Directory.Delete(host, true);
            }
        }
    }
}
