/*
 * These tests cover reading, paging, searching, acknowledging and deleting notifications through
 * Notifications. They also cover the HL7 side effects of acknowledging priority items, and
 * DIContext's lookup of objects by id. Notes are written straight through NotificationDataAccess,
 * so reading is tested apart from generation. Patient reads are limited by the PatientAccess rows
 * a test adds for "clinician", the user set up by StoreTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.People;
using Encore.DataContainers.Prescription;
using Encore.DI;
using Encore.Exception;
using Encore.SqlServer.Contract;
using EncoreDatabase;
using Obtedex.HL7.HL7Encore.DataContainers;
using Xunit;

namespace Encore.BL.Notifications.Tests
{
    public class ReadAndWriteTests : StoreTest
    {
        /// <summary>
        /// Tests read the ID from a note object after inserting it, as with acknowledged.ID and
        /// malfunction.ID below.
        /// </summary>
        private void Insert(params Notification[] notes)
        {
            foreach (var note in notes)
                new NotificationDataAccess().InsertNotification(note);
        }

        private static CompanyNotification ModemNote(NotificationType type, string data, int daysAgo)
        {
            return new CompanyNotification(CompanyId, type, NotificationEvent.ModemAdministration) { Data = data, DateCreated = Today.AddDays(-daysAgo) };
        }

        private IList<CompanyNotification> ModemNotes(string username, ModemNotificationSearchType searchType = ModemNotificationSearchType.None, object searchValue = null, FilterFunction filter = FilterFunction.Equal)
        {
            int total;
            // This returns page 1 of up to 10 notes in ascending DateCreated order; the total is
            // thrown away.
            return Notifications.GetModemNotificationsForCompanyByUser(username, CompanyId, 1, 10, searchType, searchValue, filter, SortOrder.Ascending, ModemNotificationsSortColumn.DateCreated, out total);
        }

        [Fact]
        public void APatientsNotificationsComeWithTheirFlagsAndAccessLevelAllOrByPage()
        {
            // The last argument marks the patient as one of the user's own; MyPatients below
            // returns only the patient with true.
            Store.PatientAccess.Add(new PatientAccess("clinician", 1, AccessLevelTypes.PrescriptionAccess, false));
            Insert(Note(1, NotificationType.Malfunction, 3), Note(1, NotificationType.OximetryDataAvailable, 2), Note(1, NotificationType.PatientMessage, 1), Note(2, NotificationType.Message));

            var all = Notifications.GetNotificationsByPatient(1, NotificationCategory.Patient);
            int pageCount;
            // Sorted newest first, the three notes are created 1, 2 and 3 days ago. Page 2 of size
            // 2 therefore holds only the 3-day-old Malfunction, and the page count is ceil(3 / 2)
            // = 2.
            var secondPage = Notifications.GetNotificationsByPatient(1, NotificationCategory.Patient, 2, 2, "DateCreated", "DESC", out pageCount);

            Assert.Equal(3, all.Count);
            Assert.All(all, carrier => Assert.Equal(AccessLevelTypes.PrescriptionAccess, carrier.AccessLevel));
            // DeviceFlag and OximetryDataAvailableFlag are set from each note's type.
            Assert.True(all.Single(carrier => carrier.Carried.Type == NotificationType.Malfunction).Carried.DeviceFlag);
            Assert.True(all.Single(carrier => carrier.Carried.Type == NotificationType.OximetryDataAvailable).Carried.OximetryDataAvailableFlag);
            Assert.Equal(2, pageCount);
            Assert.Equal(NotificationType.Malfunction, Assert.Single(secondPage).Carried.Type);
        }

        [Fact]
        public void AUsersNotificationsPriorityItemsAndCountsCoverAllOrOnlyMyPatients()
        {
            Store.PatientAccess.Add(new PatientAccess("clinician", 1, AccessLevelTypes.FullMgmtAccess, true));
            Store.PatientAccess.Add(new PatientAccess("clinician", 2, AccessLevelTypes.DefaultAccess, false));
            // Patient 3 has no access row, so its note is missing from every result for this user.
            Insert(Note(1, NotificationType.Malfunction, 2), Note(2, NotificationType.Message, 1), Note(3, NotificationType.Message));

            var all = Notifications.GetNotificationsByUser("clinician", NotificationCategory.Patient, PatientSearchType.AllPatients);
            var mine = Notifications.GetNotificationsByUser("clinician", NotificationCategory.Patient, PatientSearchType.MyPatients);
            var items = Notifications.GetPriorityItemsByUser("clinician", NotificationCategory.Patient, PatientSearchType.AllPatients);
            int pageCount;
            // With one entry per page and two entries in total, the page count is 2, and page 1
            // holds the Malfunction entry.
            var counts = Notifications.GetNotificationCountsByUser("clinician", PatientSearchType.AllPatients, NotificationCategory.Patient, 1, 1, "Type", "ASC", out pageCount);

            Assert.Equal(new[] { 1, 2 }, all.Select(carrier => carrier.Carried.Patient.PatientID).OrderBy(id => id));
            Assert.Equal(AccessLevelTypes.DefaultAccess, all.Single(carrier => carrier.Carried.Patient.PatientID == 2).AccessLevel);
            Assert.Equal(1, Assert.Single(mine).Carried.Patient.PatientID);
            // Patient 2, whose note was created a day later, comes first.
            Assert.Equal(new[] { 2, 1 }, items.Select(item => item.Patient.PatientID));
            Assert.Equal(2, pageCount);
            Assert.Equal(NotificationType.Malfunction, Assert.Single(counts).Carried.Type);
            Assert.Throws<ArgumentException>(() => Notifications.GetNotificationsByUser("", NotificationCategory.Patient, PatientSearchType.AllPatients));
            Assert.Throws<ArgumentException>(() => Notifications.GetPriorityItemsByUser(null, NotificationCategory.Patient, PatientSearchType.AllPatients));
        }

        [Fact]
        public void ACompanysModemNotificationsAreSortedAndPagedWithTheTotalBeforePaging()
        {
            // Descending by data, the company's notes run c, b, a, so page 2 of size 2 holds only
            // "a". The note for CompanyId + 1 is left out of the total of 3.
            Insert(ModemNote(NotificationType.DailySummary, "b", 1), ModemNote(NotificationType.CheckModemAdministration, "c", 3), ModemNote(NotificationType.DailySummary, "a", 2));
            Insert(new CompanyNotification(CompanyId + 1, NotificationType.DailySummary, NotificationEvent.ModemCall));
            int total;

            var page = Notifications.GetModemNotificationsForCompanyByUser("clinician", CompanyId, 2, 2, ModemNotificationSearchType.None, null, FilterFunction.Equal, SortOrder.Descending, ModemNotificationsSortColumn.Data, out total);

            Assert.Equal(3, total);
            Assert.Equal("a", Assert.Single(page).Data);
        }

        [Theory]
        [InlineData(ModemNotificationSearchType.NotificationType, "CheckModemAdministration", FilterFunction.Equal, "old")]
        [InlineData(ModemNotificationSearchType.Data, "ew", FilterFunction.Equal, "new")]
        [InlineData(ModemNotificationSearchType.DateCreated, "2026-11-29", FilterFunction.Equal, "new")]
        [InlineData(ModemNotificationSearchType.DateCreated, "2026-11-29", FilterFunction.LessThan, "old")]
        [InlineData(ModemNotificationSearchType.DateCreated, "2026-11-27", FilterFunction.GreaterThan, "new")]
        public void ModemNotificationsAreSearchedByTypeDataOrDate(ModemNotificationSearchType searchType, string searchValue, FilterFunction filter, string found)
        {
            // The old note is a CheckModemAdministration created 5 days ago, and the new one a
            // DailySummary created 1 day ago. The data row finds "new" from "ew" with Equal. The
            // date rows use one and three days before Today.
            Insert(ModemNote(NotificationType.CheckModemAdministration, "old", 5), ModemNote(NotificationType.DailySummary, "new", 1));

            Assert.Equal(found, Assert.Single(ModemNotes("clinician", searchType, searchValue, filter)).Data);
        }

        [Fact]
        public void AcknowledgedNotificationsLeaveOnlyThatUsersModemList()
        {
            var acknowledged = ModemNote(NotificationType.DailySummary, "acknowledged", 1);
            Insert(acknowledged, ModemNote(NotificationType.DailySummary, "open", 1));

            // Acknowledgement belongs to the current user, so "another user" below still sees both
            // notes.
            Notifications.AcknowledgeNotifications(new[] { acknowledged.ID });

            Assert.Equal("open", Assert.Single(ModemNotes("clinician")).Data);
            Assert.Equal(2, ModemNotes("another user").Count);
        }

        [Fact]
        public void NotificationsAreDeletedByIdOrByPatientAfterTheAccessLevelFilter()
        {
            Store.PatientAccess.Add(new PatientAccess("clinician", 1, AccessLevelTypes.DefaultAccess, false));
            var malfunction = Note(2, NotificationType.Malfunction);
            Insert(Note(1, NotificationType.Message), Note(1, NotificationType.Malfunction), malfunction, Note(2, NotificationType.Message));

            // Under DefaultAccess, deleting by patient removes patient 1's Message but leaves its
            // Malfunction.
            Notifications.DeleteNotificationsByPatient(1, NotificationCategory.Patient);
            Notifications.DeleteNotifications(new[] { malfunction.ID });

            Assert.Equal(new[] { NotificationType.Malfunction }, TypesOf(1));
            Assert.Equal(new[] { NotificationType.Message }, TypesOf(2));
        }

        [Theory]
        [InlineData(true, true, new[] { 2 })]
        [InlineData(true, false, new[] { 1 })]
        [InlineData(false, true, new[] { 1 })]
        public void MarkingPriorityItemsAcknowledgedDeletesTheirNotificationsAndMakesAnHL7PrescriptionPending(bool hl7Enabled, bool pollForPrescriptions, int[] pendingInteractions)
        {
            // Interaction 1 starts out pending, and interaction 2 is the one the patient's
            // prescription refers to.
            HL7.Settings[CompanyId] = new HL7Settings { HL7Enabled = hl7Enabled, PollForPrescriptions = pollForPrescriptions };
            HL7.Interactions.Add(new HL7Interaction { InteractionID = 1, PatientID = 1, Pending = true });
            HL7.Interactions.Add(new HL7Interaction { InteractionID = 2, PatientID = 1 });
            Store.Prescriptions[1] = new DeviceRxData { InteractionID = 2 };
            Insert(Note(1, NotificationType.OrderedPrescription), Note(1, NotificationType.Malfunction), Note(2, NotificationType.Message));

            // Only the item's Patient is set, and all of patient 1's notifications are deleted
            // while patient 2's stay. Only with HL7 on and polling enabled does pending move from
            // interaction 1 to interaction 2.
            Notifications.MarkAsAcknowledged(new[] { new PriorityItem { Patient = new Patient(new Person { Id = 1 }) } });

            Assert.Empty(NotesOf(1));
            Assert.Single(NotesOf(2));
            Assert.Equal(pendingInteractions, HL7.Interactions.Where(interaction => interaction.Pending).Select(interaction => interaction.InteractionID));
        }

        [Fact]
        public void AFailureWhileMarkingAcknowledgedRollsBackAndReachesTheCaller()
        {
            Insert(Note(1, NotificationType.Malfunction));

            // The second item has no Patient. The exception reaches the caller, and the first
            // item's deletion is undone, so the Malfunction note remains.
            Assert.Throws<NullReferenceException>(() => Notifications.MarkAsAcknowledged(new[] { new PriorityItem { Patient = new Patient(new Person { Id = 1 }) }, new PriorityItem() }));

            Assert.Single(NotesOf(1));
        }

        [Fact]
        public void NotificationsInsertedDirectlyAreReadBack()
        {
            var questionnaire = Note(1, NotificationType.QuestionnaireScored1);

            // Questionnaire and direct inserts end up as patient 1's notes. The physician and
            // company notes are stored apart from them.
            Notifications.InsertNotfication(Note(1, NotificationType.PatientMessage));
            Notifications.GenerateQuestionnaireNotification(questionnaire);
            Notifications.InsertNotfication(new PhysicianNotification { Type = NotificationType.Message, Data = "to the physician" });
            Notifications.InsertNotfication(new CompanyNotification(CompanyId, NotificationType.DailySummary, NotificationEvent.ModemCall));
            // With CheckModemAdministration this adds a company note for CompanyId, the second of
            // the two modem notes counted below.
            Notifications.GenerateEDIRelatedNotifications(CompanyId, NotificationEvent.None, NotificationType.CheckModemAdministration);

            Assert.Equal(new[] { NotificationType.PatientMessage, NotificationType.QuestionnaireScored1 }, TypesOf(1));
            Assert.True(NotesOf(1).Single(note => note.ID == questionnaire.ID).QuestionnaireFlag);
            Assert.Equal("to the physician", Store.Notifications.OfType<PhysicianNotification>().Single().Data);
            Assert.Equal(2, ModemNotes("clinician").Count);
        }

        [Fact]
        public void AnIdThatObjectsXmlDoesNotNameIsRefusedByName()
        {
            Assert.Contains("NoSuchDataAccess", Assert.Throws<EncoreNetException>(() => DIContext.GetObject("NoSuchDataAccess")).Message);
        }

        [Fact]
        public void ThreadsAskingForAnIdNotYetMadeAllGetItsOneInstance()
        {
            // The private static Objects dictionary is DIContext's cache of made instances.
            // Removing the entry each round forces all eight threads to race to create it.
            var made = (Dictionary<string, object>)typeof(DIContext).GetField("Objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (var round = 0; round < 20; round++)
            {
                made.Remove("AppConfigDataAccess");
                var start = new Barrier(8);

                // LongRunning gives each task its own thread, so the eight-party Barrier cannot
                // wait for ever on a busy thread pool. Twenty rounds make a race more likely to
                // show.
                var threads = Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() => { start.SignalAndWait(); return DIContext.GetObject("AppConfigDataAccess"); }, TaskCreationOptions.LongRunning)).ToArray();

                Assert.Single(threads.Select(thread => thread.Result).Distinct());
            }
        }

        [Fact]
        public void ThePatientNoLongerNeedsTheCMSComplianceTest()
        {
            Store.PatientsNeedingCMSTest.Add(1);

            // This only clears the patient from PatientsNeedingCMSTest.
            Notifications.SetCMSAchievedNotificationRequiredFlag(1);

            Assert.Empty(Store.PatientsNeedingCMSTest);
        }
    }
}
