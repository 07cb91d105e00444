using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xunit;

namespace WpfPCmate.Tests
{
    /// <summary>
    /// Live refresh: a window's fill subscribes to Dependency.OnChange and refills when the data changes.
    /// </summary>
    public class LiveRefreshTests
    {
        [Fact]
        public async Task MakerInsertFiresOnChangeAfterMakerFill()
        {
            var connection = new DBConnection();
            connection.MakerFill();
            var changed = new TaskCompletionSource<SqlNotificationInfo>();
            connection.Dependency.OnChange += (sender, e) => changed.TrySetResult(e.Info);
            new DBProcedure().spMaker_insert("Refresh " + Guid.NewGuid().ToString("N"), "Работает");
            Assert.Equal(SqlNotificationInfo.Insert, await changed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        }
    }
}
