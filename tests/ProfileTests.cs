/*
 * Checks what a signed-in worker's profile and main menu read through DBConnection: the worker's
 * own fields, only the transfers that worker holds, and each per-table flag of the worker's post.
 * The profile test sets the static DBConnection.IDuser and the static qrProfile text the way the
 * profile window does, then puts the query back in a finally block so tests that run later see the
 * unchanged text.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;
using static WpfPCmate.Tests.Records;

namespace WpfPCmate.Tests
{
    /// <summary>
    /// The profile (WorkerProfile) and the main menu (MainWindow) of a signed-in worker.
    /// </summary>
    public class ProfileTests
    {
        [Fact]
        public void ProfileShowsTheWorkerAndOnlyHisTransfers()
        {
            string surname = Unique("Фёдоров");
            int worker = Worker(surname, 1);
            int transfer = Transfer(worker, Technic(Unique("Model")));
            // This transfer goes to a second new worker, so the single-row assertion below shows
            // that the filter leaves it out.
            Transfer(); // another worker's
            DBConnection.IDuser = worker;
            var connection = new DBConnection();
            Assert.Equal(surname, connection.WorkerSurname(worker));
            Assert.Equal("Пётр", connection.WorkerName(worker));
            Assert.Equal("Петрович", connection.WorkerMiddleName(worker));
            Assert.Equal("4515 348896", connection.WorkerSeriya(worker));
            Assert.Equal("Администратор", connection.userInfo(worker));

            string query = DBConnection.qrProfile;
            try
            {
                // As WorkerProfile.dgProfile_Loaded builds it.
                DBConnection.qrProfile = query + " where [Worker_ID] = '" + connection.WorkerID(DBConnection.IDuser) + "'";
                connection.ProfileFill();
            }
            finally
            {
                // Restored even when the fill throws, because qrProfile is static and other fills
                // read it.
                DBConnection.qrProfile = query;
            }
            var row = Assert.Single(connection.dtProfile.Rows.Cast<DataRow>());
            Assert.Equal(transfer, row["ID_ActOfTransfer"]);
        }

        [Fact]
        public void LookupOfAMissingWorkerClosesTheConnection()
        {
            var connection = new DBConnection();
            // No worker has ID 0, so the lookup throws. The next call on the same object returns
            // the seeded status, which shows that the failure left the connection usable.
            Assert.ThrowsAny<Exception>(() => connection.WorkerStatus(0));
            Assert.Equal("Принят", connection.WorkerStatus(1));
        }

        [Fact]
        public void MainMenuReadsEachTableColumnOfThePost()
        {
            // The ten flags alternate 0 and 1, so a status method that reads a neighbouring column
            // gets the wrong value and fails.
            int worker = Worker(Unique("Морозов"), Post(Unique("Бухгалтер"), 0, 1, 0, 1, 0, 1, 0, 1, 0, 1));
            var connection = new DBConnection();
            Assert.Equal("0", connection.Post_TableStatus(worker));
            Assert.Equal("1", connection.Worker_TableStatus(worker));
            Assert.Equal("0", connection.Maker_TableStatus(worker));
            Assert.Equal("1", connection.Type_TableStatus(worker));
            Assert.Equal("0", connection.Technic_TableStatus(worker));
            Assert.Equal("1", connection.ActOfTransfer_TableStatus(worker));
            Assert.Equal("0", connection.State_Technic_TableStatus(worker));
            Assert.Equal("1", connection.Support_TableStatus(worker));
            Assert.Equal("0", connection.ActOfUtilize_TableStatus(worker));
            Assert.Equal("1", connection.Report_TableStatus(worker));
        }
    }
}
