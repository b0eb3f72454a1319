/*
 * Checks two Notifications helpers against hand-built notes. ProcessNotificationsWithAccessLevels
 * should keep only the notification types each access level allows and should reject None.
 * MergePatientNotifications should fold each patient's notes into one note that carries the flags
 * of their types. Notes, carriers, Today and Notifications come from the StoreTest base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Xunit;

namespace Encore.BL.Notifications.Tests
{
    public class AccessLevelAndMergeTests : StoreTest
    {
        [Theory]
        [InlineData(AccessLevelTypes.DefaultAccess, new[] { NotificationType.Message, NotificationType.PatientMessage })]
        [InlineData(AccessLevelTypes.PrescriptionAccess, new[] { NotificationType.PatientMessage })]
        [InlineData(AccessLevelTypes.PrescriptionFull, new[] { NotificationType.PatientMessage })]
        [InlineData(AccessLevelTypes.FullMgmtAccess, new[] { NotificationType.Message, NotificationType.PatientMessage, NotificationType.Malfunction })]
        public void AccessLevelDecidesWhichNotificationsAreKept(AccessLevelTypes accessLevel, NotificationType[] kept)
        {
            // All three notes carry the same access level, so the level alone decides which types
            // survive.
            var notes = new[] { NotificationType.Message, NotificationType.PatientMessage, NotificationType.Malfunction }
                .Select(type => Carry(Note(1, type), accessLevel)).ToList();

            var processed = Notifications.ProcessNotificationsWithAccessLevels(notes);

            // Assert.Equal compares the sequences in order, so the kept types must also stay in
            // their input order.
            Assert.Equal(kept, processed.Select(carrier => carrier.Carried.Type));
        }

        [Fact]
        public void NoAccessIsNotSupported()
        {
            var notes = new List<AccessLevelCarrier<PatientNotification>> { Carry(Note(1, NotificationType.Message), AccessLevelTypes.None) };

            // With a None level the call throws NotSupportedException; it does not return an empty
            // list.
            Assert.Throws<NotSupportedException>(() => Notifications.ProcessNotificationsWithAccessLevels(notes));
        }

        [Fact]
        public void MergingGivesOneNotificationPerPatientWithTheFlagsOfItsTypesNewestFirst()
        {
            // The notes come from a function, so each of the two merges below gets fresh objects
            // and neither run sees notes the other has read or changed.
            Func<IList<PatientNotification>> notes = () => new List<PatientNotification>
            {
                Note(1, NotificationType.Malfunction, 5), Note(2, NotificationType.PatientMessage, 3), Note(1, NotificationType.NewPrescription, 1)
            };

            var merged = Notifications.MergePatientNotifications(notes());
            // The same notes, wrapped in FullMgmtAccess carriers, go through the carrier overload,
            // and both results must pass the same checks.
            var carriedMerged = Notifications.MergePatientNotifications(notes().Select(note => Carry(note, AccessLevelTypes.FullMgmtAccess)).ToList())
                .Select(carrier => carrier.Carried).ToList();

            foreach (var result in new[] { merged, carriedMerged })
            {
                Assert.Equal(new[] { 1, 2 }, result.Select(note => note.ID));
                // Patient 1 had a Malfunction and a NewPrescription, so its merged note has the
                // device and prescription flags but not the message flag.
                Assert.True(result[0].DeviceFlag && result[0].PrescriptionFlag && !result[0].MessageFlag);
                // The merged note for patient 1 should carry the date of Today minus one day and
                // come first, ahead of patient 2's, as the test's name says merged notes go newest
                // first.
                Assert.Equal(Today.AddDays(-1), result[0].DateCreated);
                Assert.True(result[1].MessageFlag && !result[1].DeviceFlag);
            }
        }
    }
}
