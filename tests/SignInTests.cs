/*
 * Covers sign-in with the seeded admin account, a wrong password, and a newly registered worker.
 * Results are read from DBConnection's static UserCount, IDuser and Dostup.
 */
using System;
using Xunit;

// Every test goes through the one shared DBConnection.connection, which can't be opened twice.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WpfPCmate.Tests
{
    /// <summary>
    /// Sign in (Autorization) and register (RegWindow), as the windows call DBConnection and DBProcedure.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void SeededWorkerSignsInAsWorker()
        {
            var connection = new DBConnection();
            connection.dbEnterAu("admin", "admin");
            // dbEnterAu only counts matching users. dbEnter is then needed to set IDuser, which
            // WorkerSurname reads.
            Assert.True(DBConnection.UserCount > 0);
            connection.dbEnter("admin", "admin");
            Assert.Equal("Иванов", connection.WorkerSurname(DBConnection.IDuser));
            connection.dtDostup("admin");
            Assert.Equal("Worker", DBConnection.Dostup);
        }

        [Fact]
        public void WrongPasswordFindsNoUser()
        {
            new DBConnection().dbEnterAu("admin", "wrong");
            Assert.Equal(0, DBConnection.UserCount);
        }

        [Fact]
        public void RegisteredWorkerSignsInNotAccepted()
        {
            // The full 32-digit GUID makes the login unique, so dbEnterAu matches only this
            // worker.
            string login = "reg" + Guid.NewGuid().ToString("N");
            new DBProcedure().spWorker_insert("Петров", "Пётр", "Петрович", "4515", "348896", login, "secret", "Не принят", 1);
            var connection = new DBConnection();
            connection.dbEnterAu(login, "secret");
            Assert.True(DBConnection.UserCount > 0);
            connection.dbEnter(login, "secret");
            // The status given at registration is stored unchanged, so this worker can sign in but
            // reads back "Не принят".
            Assert.Equal("Не принят", connection.WorkerStatus(DBConnection.IDuser));
        }
    }
}
