/*
 * Runs each table's insert, fill, update and delete cycle against the database. Each test builds
 * the rows it depends on through Records and finds them again by a unique title or a new ID. Every
 * check reads a fresh fill, so each value asserted comes from the database and not from an earlier
 * table. Date columns come back as DateOnly, so dates sent as strings are compared with DateOnly
 * values. The last test shows that deleting a post still referenced by a worker is refused.
 */
using System;
using System.Data;
using System.Data.Common;
using Xunit;
using static WpfPCmate.Tests.Records;

namespace WpfPCmate.Tests
{
    /// <summary>
    /// The ten table windows: each grid's fill lists a row that its insert procedure added, with the
    /// joined names its query selects; its update procedure changes that row and its delete removes it.
    /// </summary>
    public class TableTests
    {
        /// <summary>
        /// Equals the date string that every update call below passes, so each test can check that
        /// the update stored it.
        /// </summary>
        private static readonly DateOnly Changed = new DateOnly(2025, 5, 20);

        [Fact]
        public void Posts_InsertUpdateDelete()
        {
            string title = Unique("Инженер");
            int post = Post(title, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0);
            // The flags start 1, 0, so a stored Worker_Table of 0 shows they were stored in order
            // and were not all set to the first value.
            Assert.Equal(0, Row(Posts, "ID_Post", post)["Worker_Table"]);
            // Every flag becomes 1 and the status becomes 3, so the rows read below can only come
            // from the update.
            Procedures.spPost_update(post, title + " 2", 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
            DataRow row = Row(Posts, "ID_Post", post);
            Assert.Equal(title + " 2", row["Post_Title"]);
            Assert.Equal(3, row["Post_Status"]);
            Procedures.spPost_delete(post);
            Assert.Empty(Rows(Posts, "ID_Post", post));
        }

        [Fact]
        public void Workers_InsertUpdateDelete()
        {
            int worker = Worker(Unique("Смирнов"), 1);
            // The seeded post 1 reads back as "Администратор", which shows that the fill joins
            // each worker's post title.
            Assert.Equal("Администратор", Row(Workers, "ID_Worker", worker)["Post_Title"]);
            string post = Unique("Техник");
            int other = Post(post, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
            // Moving the worker to a newly created post checks that the joined title follows the
            // updated post ID. The new login keeps the unique field unique.
            Procedures.spWorker_update(worker, "Кузнецов", "Олег", "Олегович", "4600", "111222", Unique("login"), "pw", "Принят", other);
            DataRow row = Row(Workers, "ID_Worker", worker);
            Assert.Equal("Кузнецов", row["Worker_Surname"]);
            Assert.Equal(post, row["Post_Title"]);
            Procedures.spWorker_delete(worker);
            Assert.Empty(Rows(Workers, "ID_Worker", worker));
        }

        [Fact]
        public void Makers_InsertUpdateDelete()
        {
            string title = Unique("Maker");
            Procedures.spMaker_insert(title, "Работает");
            int maker = (int)Row(Makers, "Maker_Title", title)["ID_Maker"];
            // The lookup uses the new title, so a single Row call confirms both the rename and the
            // state change.
            Procedures.spMaker_update(maker, title + " 2", "Закрыт");
            Assert.Equal("Закрыт", Row(Makers, "Maker_Title", title + " 2")["Maker_State"]);
            Procedures.spMaker_delete(maker);
            Assert.Empty(Rows(Makers, "ID_Maker", maker));
        }

        [Fact]
        public void Types_InsertUpdateDelete()
        {
            string title = Unique("Монитор");
            Procedures.spType_insert(title);
            int type = (int)Row(Types, "Type_Title", title)["ID_Type"];
            // Looked up by ID rather than title, because the title is the value being changed.
            Procedures.spType_update(type, title + " 2");
            Assert.Equal(title + " 2", Row(Types, "ID_Type", type)["Type_Title"]);
            Procedures.spType_delete(type);
            Assert.Empty(Rows(Types, "ID_Type", type));
        }

        [Fact]
        public void Technics_InsertUpdateDelete()
        {
            string model = Unique("Model");
            int technic = Technic(model);
            DataRow row = Row(Technics, "ID_Technic", technic);
            // The date string that Records.Technic inserted comes back as a DateOnly.
            Assert.Equal(new DateOnly(2024, 1, 15), row["Delivery_Date"]);
            // A delivery date the server can't read fails the insert and leaves the connection closed.
            Assert.ThrowsAny<DbException>(() => Procedures.spTechnic_insert(model, "не дата", "Офис", (int)row["Maker_ID"], (int)row["Type_ID"]));
            // After the failed insert, new fills still run and return the same maker and type, so
            // the shared connection can be used again.
            Assert.Equal(row["Maker_ID"], Row(Makers, "Maker_Title", row["Maker_Title"])["ID_Maker"]);
            Assert.Equal(row["Type_ID"], Row(Types, "Type_Title", row["Type_Title"])["ID_Type"]);
            // Keeps the maker and type IDs, so only the model, date and location change.
            Procedures.spTechnic_update(technic, model + " 2", "2025-05-20", "Склад", (int)row["Maker_ID"], (int)row["Type_ID"]);
            row = Row(Technics, "ID_Technic", technic);
            Assert.Equal(model + " 2", row["Model_Technic"]);
            Assert.Equal(Changed, row["Delivery_Date"]);
            Procedures.spTechnic_delete(technic);
            Assert.Empty(Rows(Technics, "ID_Technic", technic));
        }

        [Fact]
        public void Transfers_InsertUpdateDelete()
        {
            string surname = Unique("Орлов"), model = Unique("Model");
            int worker = Worker(surname, 1), technic = Technic(model);
            int transfer = Transfer(worker, technic);
            DataRow row = Row(Transfers, "ID_ActOfTransfer", transfer);
            Assert.Equal(surname, row["Worker_Surname"]);
            Assert.Equal(model, row["Model_Technic"]);
            // Worker 1 is the seeded worker, so the joined surname must change from the new
            // worker's to "Иванов".
            Procedures.spActOfTransfer_update(transfer, "2025-05-20", 1, technic);
            row = Row(Transfers, "ID_ActOfTransfer", transfer);
            Assert.Equal(Changed, row["Date_ActOfTransfer"]);
            Assert.Equal("Иванов", row["Worker_Surname"]);
            Procedures.spActOfTransfer_delete(transfer);
            // Deleted by ID, so the worker and technic it referenced stay in their tables.
            Assert.Empty(Rows(Transfers, "ID_ActOfTransfer", transfer));
        }

        [Fact]
        public void States_InsertUpdateDelete()
        {
            int transfer = Transfer();
            int state = State(Unique("Сломан"), transfer);
            // The state's fill joins its transfer, whose date is the one Records.Transfer inserts.
            Assert.Equal(new DateOnly(2024, 2, 1), Row(States, "ID_State_Technic", state)["Date_ActOfTransfer"]);
            // Passes the same transfer, so the joined date stays and only the state's own columns
            // change.
            Procedures.spState_Technic_update(state, "Исправен", "Заменён блок", "2025-05-20", transfer);
            DataRow row = Row(States, "ID_State_Technic", state);
            Assert.Equal("Исправен", row["State_Technic_Title"]);
            Assert.Equal(Changed, row["Date_Fail"]);
            Procedures.spState_Technic_delete(state);
            Assert.Empty(Rows(States, "ID_State_Technic", state));
        }

        [Fact]
        public void Supports_InsertUpdateDelete()
        {
            int transfer = Transfer();
            int support = Support(Unique("Шум"), transfer);
            DataRow row = Row(Supports, "ID_Support", support);
            // Records.Support inserts with 1, the seeded worker's ID, so the joined surname is
            // "Иванов".
            Assert.Equal("Иванов", row["Worker_Surname"]);
            // Looking the state up by the title that the support's fill joined must give the same
            // ID the support references. This shows the join reads the support's own state.
            Assert.Equal(row["State_Technic_ID"], Row(States, "State_Technic_Title", row["State_Technic_Title"])["ID_State_Technic"]);
            // Reuses the support's state ID, so the update changes only the support's own columns.
            Procedures.spSupport_update(support, "2025-05-20", "Перегрев", "Чистка", "Исправлен", 1, (int)row["State_Technic_ID"]);
            row = Row(Supports, "ID_Support", support);
            Assert.Equal("Перегрев", row["Reason"]);
            Assert.Equal(Changed, row["Survey_Date"]);
            Procedures.spSupport_delete(support);
            Assert.Empty(Rows(Supports, "ID_Support", support));
        }

        [Fact]
        public void Utilizes_InsertUpdateDelete()
        {
            int transfer = Transfer();
            int utilize = Utilize(transfer);
            DataRow row = Row(Utilizes, "ID_ActOfUtilize", utilize);
            // The survey date and result are read through the join to the support that
            // Records.Utilize created.
            Assert.Equal(new DateOnly(2024, 3, 5), row["Survey_Date"]);
            Assert.Equal("Списать", row["Result"]);
            Assert.Equal(new DateOnly(2024, 2, 1), row["Date_ActOfTransfer"]);
            // Keeps the support and transfer IDs, so the date is the only value that changes.
            Procedures.spActOfUtilize_update(utilize, "2025-05-20", (int)row["Support_ID"], transfer);
            Assert.Equal(Changed, Row(Utilizes, "ID_ActOfUtilize", utilize)["Date_ActOfUtilize"]);
            Procedures.spActOfUtilize_delete(utilize);
            Assert.Empty(Rows(Utilizes, "ID_ActOfUtilize", utilize));
        }

        [Fact]
        public void Reports_InsertUpdateDelete()
        {
            int transfer = Transfer();
            int utilize = Utilize(transfer);
            // Both references are new rows, so looking up by ActOfUtilize_ID finds only this
            // report.
            Procedures.spReport_insert("2024-05-01", transfer, utilize);
            DataRow row = Row(Reports, "ActOfUtilize_ID", utilize);
            // The transfer and utilization dates come through the report's joins and equal the
            // ones that Records.Transfer and Records.Utilize insert.
            Assert.Equal(new DateOnly(2024, 2, 1), row["Date_ActOfTransfer"]);
            Assert.Equal(new DateOnly(2024, 4, 1), row["Date_ActOfUtilize"]);
            int report = (int)row["ID_Report"];
            Procedures.spReport_update(report, "2025-05-20", transfer, utilize);
            Assert.Equal(Changed, Row(Reports, "ID_Report", report)["Date_Report"]);
            Procedures.spReport_delete(report);
            Assert.Empty(Rows(Reports, "ID_Report", report));
        }

        [Fact]
        public void PostHeldByWorkerIsNotDeleted()
        {
            int post = Post(Unique("Оператор"), 1, 1, 1, 1, 1, 1, 1, 1, 1, 1);
            // This worker references the post, so the database refuses the delete below.
            Worker(Unique("Павлов"), post);
            Assert.ThrowsAny<DbException>(() => Procedures.spPost_delete(post));
            // The refused delete closes the shared connection again, so the fill can open it.
            Assert.Single(Rows(Posts, "ID_Post", post));
        }
    }
}
