// A caller of the notifications library: fills the database stand-in with one patient's therapy days,
// settings and access row, generates the notifications for a download and prints what the patient then has.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.BL.Notifications;
using Encore.DataContainers;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.Security;
using EncoreDatabase;
using Zentevik.Obtedex.TherapyDataContainers.PSTD;
using Zentevik.Obtedex.TherapyDataContainers.PSTD.V3;

// The same company id goes into the principal below and into the generation call.
const int companyId = 1;
const int patientId = 1001;
var downloadEnd = new DateTime(2026, 11, 30);
// AddDays(-29) makes a 30-day range counting both ends, so the loop below adds exactly 30 days.
var downloadStart = downloadEnd.AddDays(-29);

// 30 nights of 3 hours each with an AHI of 15
var days = new List<HealthStats>();
for (var date = downloadStart; date <= downloadEnd; date = date.AddDays(1))
{
    var day = new HealthStats(date) { AHI = 15 };
    // 3 × 3600 = 10800 seconds of usage a day, which is below the 4 × 3600 = 14400 that
    // IsCompliant requires.
    day.Statistics[HealthNotificationStatistics.UsageAsSeconds] = 3 * 3600;
    days.Add(day);
}
Store.TherapyDays[patientId] = days;
Store.PatientsWithOximetryData.Add(patientId);
// All three flags default to false in EntitySettingDefinitions, so each is set to true here.
Store.PatientSettings[patientId] = new EntitySettings
{
    new EntitySetting(EntitySettingDefinitions.NotificationFlagCompliance, true),
    new EntitySetting(EntitySettingDefinitions.NotificationFlagOximetry, true),
    new EntitySetting(EntitySettingDefinitions.NotificationFlagAHIThreshold, true)
};
// The access row and the principal use the same user name.
Store.PatientAccess.Add(new PatientAccess("clinician", patientId, AccessLevelTypes.FullMgmtAccess, true));
Thread.CurrentPrincipal = new EncorePrincipal(new EncoreIdentity("clinician", companyId));

var notifications = new Notifications();
// The two events are combined as flags into one value; the data argument is null.
notifications.GenerateNotifications(companyId, patientId, NotificationEvent.TherapyDataDownload | NotificationEvent.GenerateHealthNotifications,
    null, downloadStart, downloadEnd, TransportTypes.Card);

foreach (var carrier in notifications.GetNotificationsByPatient(patientId, NotificationCategory.Patient))
{
    var notification = carrier.Carried;
    var flags = new[]
    {
        notification.DeviceFlag ? "Device" : null, notification.UsageFlag ? "Usage" : null, notification.MessageFlag ? "Message" : null,
        notification.HealthFlag ? "Health" : null, notification.PrescriptionFlag ? "Prescription" : null, notification.QuestionnaireFlag ? "Questionnaire" : null,
        notification.CMSComplianceAchievedFlag ? "CMSComplianceAchieved" : null, notification.OximetryDataAvailableFlag ? "OximetryDataAvailable" : null
    };
    // Unset flags become null and are filtered out; DefaultIfEmpty prints "none" when nothing
    // remains, and a null Data prints "-".
    Console.WriteLine("{0}: data {1}, flags {2}", notification.Type, notification.Data ?? "-", string.Join(", ", flags.Where(flag => flag != null).DefaultIfEmpty("none")));
}
