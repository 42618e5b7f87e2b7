using System;
using System.IO;
using System.Threading;
using evranex.com.magic.backgroundTasks;
using evranex.com.magic.model;
using evranex.com.magic.vo.backgroundTasks;
using Xunit;

namespace Program.Tests
{
    [Collection("Database")]
    public class DeleteExpiredProductsTests
    {
        [Fact]
        public void RemovesOnlyTheExpiredProductsContentAndThumbnail()
        {
            string dir = Path.Combine(Path.GetTempPath(), "expiry-" + Guid.NewGuid().ToString("N"));
            string content = Path.Combine(dir, "content") + Path.DirectorySeparatorChar;
            string thumbs = Path.Combine(dir, "thumbs") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(thumbs);
            foreach (string id in new[] { "1", "2", "3" })
            {
                Directory.CreateDirectory(content + id);
                File.WriteAllText(Path.Combine(content + id, "book.html"), "x");
                File.WriteAllText(thumbs + id + ".png", "x");
            }
            // The shipped schema. The expired product is the last row, so once its thumbnail is gone
            // the task has been past the others. Its row's mark (not downloaded) is written on the
            // WPF dispatcher, absent here, so it can't be read back.
            DatabaseSchemaTests.OpenSchemaDatabase("insert into Products (ProductId, SubExpiryDate) values ('2', '01-01-2099 00:00:00'), ('3', ''), ('1', '01-31-2020 10:00:00');");
            try
            {
                DeleteExpiredProducts.Instance.StartTask(new DeleteExpiredProductsTaskVO { SystemDate = "06-01-2024 00:00:00", ProductPath = content, ThumbnailPath = thumbs }, null);

                Assert.True(SpinWait.SpinUntil(() => !File.Exists(thumbs + "1.png"), 20000));
                Assert.False(Directory.Exists(content + "1"));
                Assert.True(File.Exists(Path.Combine(content + "2", "book.html")) && File.Exists(thumbs + "2.png"));
                Assert.True(File.Exists(Path.Combine(content + "3", "book.html")) && File.Exists(thumbs + "3.png"));
            }
            finally
            {
                DatabaseManager.Instance.CloseConnection();
            }
        }
    }
}
